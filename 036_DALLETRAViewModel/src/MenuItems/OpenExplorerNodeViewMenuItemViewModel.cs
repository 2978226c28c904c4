using System.ComponentModel.Composition;

using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.OperationExecutionArbiters;

using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Represents a menu item command which opens an explorer node view, using the view opener service.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.OpenExplorerNodeViewMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class OpenExplorerNodeViewMenuItemViewModel : MenuItemViewModelBase
    {
        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the OpenExplorerNodeViewMenuItemViewModel class.
        /// </summary>
        /// <param name="mediator">The mediator for the view model.</param>
        [ImportingConstructor]
        public OpenExplorerNodeViewMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            Header = DALLETRA.Resources.TextResources.MenuItem_OpenView_Name;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Gets an arbiter which checks that the command parameter implements the IFeatureGroupViewOpener interface.
        /// </summary>
        /// <param name="baseArbiter">The base operation execution arbiter to decorate.</param>
        /// <returns>An IsCommandParameterOfTypeArbiterDecorator instance for IFeatureGroupViewOpener types.</returns>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // The command is enabled only when the parameter implements IFeatureGroupViewOpener.
            return new IsCommandParameterOfTypeArbiterDecorator<IFeatureGroupViewOpener>(baseArbiter);
        }

        /// <summary>
        /// Opens a view in the workspace for the selected feature groups.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The arbiter already checks the type. This cast and null test still make a call with
            // any other parameter a no-op rather than an exception.
            IFeatureGroupViewOpener viewOpener = parameter as IFeatureGroupViewOpener;
            if (viewOpener != null)
            {
                viewOpener.OpenSelectedFeatureGroupView();
            }
        }
        #endregion
    }
}

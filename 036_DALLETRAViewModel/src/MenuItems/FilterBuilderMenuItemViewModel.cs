using System.ComponentModel.Composition;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using MEFedMVVM.ViewModelLocator;


namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Defines the view model for a filter builder menu item.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.FilterBuilderMenuItemViewModel")]
    internal sealed class FilterBuilderMenuItemViewModel : MenuItemViewModelBase
    {
        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterBuilderMenuItemViewModel"/> class.
        /// </summary>
        /// <param name="mediator">The mediator.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="mediator" /> is <see langword="null" />.</exception>
        [ImportingConstructor]
        public FilterBuilderMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            // The item has no state of its own; it only sends a request.
            this.Header = TextResources.MenuItem_FilterBuilder_Name;
        }

        #endregion


        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">No parameter used.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The payload is always null. The text "ShowFilterBuilder" must match the key the
            // filter builder's handler registers under.
            Mediator.NotifyColleagues<object>("ShowFilterBuilder", null);
        }
    }
}

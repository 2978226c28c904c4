/*
 * Menu item, created fresh for each import, that trims the selected configurable feature groups
 * through the feature service. Its availability comes from two arbiter decorators stacked on the
 * base arbiter, and ExecuteCommand takes the groups from the outer one.
 */
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.TrimMenuItemViewModel"), PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class TrimMenuItemViewModel
        : FeatureServiceMenuItemViewModel
    {
        #region Construction

        [ImportingConstructor]
        public
        TrimMenuItemViewModel(
            IMediator mediator,
            IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            this.Header = TextResources.MenuItem_Trim_Name;
        }

        #endregion

        protected override ActiveFeatureServiceArbiterDecorator
        GetFeatureServiceArbiter(OperationExecutionArbiter baseArbiter)
        {
            IMediator mediator = this.Mediator;
            IMostRecentMessageCache cache = Cache;

            // The base arbiter is wrapped by the project-not-running check and then by the
            // selected-groups decorator. ExecuteCommand casts CanExecuteCommandArbiter directly to
            // the outer type, so changing the outermost decorator would make that cast throw.
            return new SelectedConfigurableFeatureGroupsArbiterDecorator(
                        new ProjectIsNotRunningArbiterDecorator(baseArbiter, mediator, cache),
                        mediator, cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            SelectedConfigurableFeatureGroupsArbiterDecorator
                arbiter = (SelectedConfigurableFeatureGroupsArbiterDecorator)CanExecuteCommandArbiter;

            // The groups are read from the arbiter at execution time, not cached when the item is
            // built.
            IConfigurableFeatureGroup[] featureGroups = arbiter.GetSelectedConfigurableGroups();

            Service.Trim(featureGroups);
        }
    }
}

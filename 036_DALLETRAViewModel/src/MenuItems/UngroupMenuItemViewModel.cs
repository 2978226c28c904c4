/*
 * Menu item that ungroups the selected feature groups through the feature service. Whether it may
 * run is decided by the arbiter chain built in GetFeatureServiceArbiter.
 */
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.UngroupMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class UngroupMenuItemViewModel : FeatureServiceMenuItemViewModel
    {
        [ImportingConstructor]
        public UngroupMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_Ungroup_Name;
        }

        /// <summary>
        /// Chains decorators around the base arbiter: ProjectIsNotRunningArbiterDecorator wraps it,
        /// SelectedFeatureGroupsArbiterDecorator wraps that, and the outermost decorator is
        /// returned.
        /// </summary>
        protected override ActiveFeatureServiceArbiterDecorator GetFeatureServiceArbiter(
            OperationExecutionArbiter baseArbiter)
        {
            var mediator = Mediator;
            var cache = Cache;

            var reservedAccessArbiter = new ProjectIsNotRunningArbiterDecorator(baseArbiter, mediator, cache);
            return new SelectedFeatureGroupsArbiterDecorator(reservedAccessArbiter, mediator, cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            var service = Service;
            // Does nothing when no service is available. Only selected features that are
            // IFeatureGroup are passed, together as one array, so any other selected features are
            // ignored.
            service?.Ungroup(GetSelectedFeatures().OfType<IFeatureGroup>().ToArray());
        }
    }
}

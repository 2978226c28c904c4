/*
 * Menu item that passes the selected features to the feature service's CreateGroup. Its
 * availability arbiter wraps the base arbiter in a ProjectIsNotRunningArbiterDecorator, and that
 * in a SelectedFeaturesArbiterDecorator, both built with the same mediator and cache.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.GroupMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class GroupMenuItemViewModel : FeatureServiceMenuItemViewModel
    {
        [ImportingConstructor]
        public GroupMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache) : base(mediator, cache)
        {
            Header = TextResources.MenuItem_Group_Name;
        }

        protected override ActiveFeatureServiceArbiterDecorator GetFeatureServiceArbiter(OperationExecutionArbiter baseArbiter)
        {
            IMediator mediator = Mediator;
            IMostRecentMessageCache cache = Cache;
            // The inner decorator receives the base arbiter and the outer one receives the inner,
            // so both layers sit between callers and the base.
            return new SelectedFeaturesArbiterDecorator
                (
                    new ProjectIsNotRunningArbiterDecorator
                        (
                            baseArbiter,
                            mediator,
                            cache
                        ),
                    mediator,
                    cache
                );
        }

        protected override void ExecuteCommand(object parameter)
        {
            IFeatureService service = Service;
            // Service may be null, in which case the command does nothing.
            if (service != null)
            {
                var features = GetSelectedFeatures();
                service.CreateGroup(features);
            }
        }
    }
}

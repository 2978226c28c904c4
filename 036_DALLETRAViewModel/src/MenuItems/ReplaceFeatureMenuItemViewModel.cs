/*
 * Menu command that replaces the feature selected in the active feature service. Its enabled state
 * comes from a chain of arbiter decorators built over the base arbiter. Execution does nothing
 * when no service is present.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.ReplaceFeatureMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ReplaceFeatureMenuItemViewModel : FeatureServiceMenuItemViewModel
    {
        [ImportingConstructor]
        public ReplaceFeatureMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache) : base(mediator, cache)
        {
            Header = TextResources.MenuItem_ReplaceFeature_Name;
        }

        protected override ActiveFeatureServiceArbiterDecorator GetFeatureServiceArbiter(OperationExecutionArbiter baseArbiter)
        {
            var mediator = this.Mediator;
            var cache = this.Cache;
            // The chain is nested from the inside out. The project-not-running check wraps the
            // base arbiter, the selected-feature-template check wraps that, and the
            // sole-selected-feature check is outermost. All three share the same mediator and
            // cache.
            return new SoleSelectedFeatureArbiterDecorator(new SelectedFeatureTemplateArbiterDecorator(new ProjectIsNotRunningArbiterDecorator(baseArbiter, mediator, cache), mediator, cache), mediator, cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            var service = this.Service;
            // Service may be null, and the command then silently does nothing.
            if (service != null)
            {
                var feature = service.SelectedFeature;

                service.ReplaceFeature(feature);
            }
        }
    }
}

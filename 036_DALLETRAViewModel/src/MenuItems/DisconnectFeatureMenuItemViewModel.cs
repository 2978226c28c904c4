/*
 * Menu item that disconnects the selected feature, or, when no single feature is selected, the set
 * of selected features. It is enabled only when a feature service is present and something is
 * selected. Its execution arbiter wraps the base arbiter in two decorators that share this item's
 * mediator and cache.
 */
using System.ComponentModel.Composition;
using Mef = System.ComponentModel.Composition;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using Resx = DALLETRA.Resources;
using DALLETRA.MvvmCore;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Provides functionality to disconnect the selected feature or the selected features.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.DisconnectFeatureMenuItemViewModel")]
    [Mef.PartCreationPolicy(Mef.CreationPolicy.NonShared)]
    internal sealed class DisconnectFeatureMenuItemViewModel : FeatureServiceMenuItemViewModel
    {
        #region ctors

        /// <summary>Creates an instance of <see cref="DisconnectFeatureMenuItemViewModel"/>.</summary>
        [ImportingConstructor]
        public DisconnectFeatureMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            this.Header = Resx.TextResources.MenuItem_DisconnectConnector_Name;
        }

        #endregion

        #region command

        protected override ActiveFeatureServiceArbiterDecorator GetFeatureServiceArbiter(OperationExecutionArbiter baseArbiter)
        {
            var mediator = this.Mediator;
            var cache = this.Cache;
            // The base arbiter is wrapped first in ProjectIsNotRunningArbiterDecorator, and that
            // result in ActiveFeatureServiceArbiterDecorator.
            return
                new ActiveFeatureServiceArbiterDecorator(
                    new ProjectIsNotRunningArbiterDecorator(baseArbiter, mediator, cache),
                    mediator, cache);
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            IFeatureService service = this.Service;
            // Service is read once into a local so both checks see the same instance; the item is
            // enabled when a single feature is selected or the multi-selection has at least one
            // entry.
            return service != null && (service.SelectedFeature != null || service.SelectedFeatures.Length > 0);
        }

        protected override void ExecuteCommand(object parameter)
        {
            IFeatureService service = this.Service;
            if (service != null)
            {
                // A single selected feature takes precedence; SelectedFeatures is used only when
                // SelectedFeature is null.
                if (service.SelectedFeature != null)
                {
                    service.Disconnect(service.SelectedFeature);
                }
                else
                {
                    service.Disconnect(service.SelectedFeatures);
                }
            }
        }

        #endregion

    }
}

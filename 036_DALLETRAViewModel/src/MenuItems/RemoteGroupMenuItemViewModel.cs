/*
 * Menu item that builds a remote group from the currently selected features through the feature
 * service exposed by the base class. Enabling depends on two decorators wrapped around the base
 * arbiter. A ProjectIsNotRunningArbiterDecorator wraps the base arbiter first, and a
 * SelectedFeaturesArbiterDecorator wraps that. Execution hands the selected features to
 * CreateRemoteGroup.
 */
using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;
using System.Diagnostics.CodeAnalysis;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.RemoteGroupMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
	[SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1509:OpeningBracesMustNotBePrecededByBlankLine", Justification = "Reviewed.")]
	internal sealed class RemoteGroupMenuItemViewModel : FeatureServiceMenuItemViewModel
    {
        [ImportingConstructor]
        public RemoteGroupMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            this.Header = TextResources.MenuItem_RemoteGroup_Name;
        }

        protected override ActiveFeatureServiceArbiterDecorator GetFeatureServiceArbiter(OperationExecutionArbiter baseArbiter)
        {
            IMediator mediator = this.Mediator;
            IMostRecentMessageCache cache = this.Cache;
            // The inner decorator wraps the base arbiter directly. The selected-features decorator
            // is built around it and is what the method returns.
            OperationExecutionArbiter innerArbiter = new ProjectIsNotRunningArbiterDecorator(baseArbiter, mediator, cache);
            return new SelectedFeaturesArbiterDecorator(innerArbiter, mediator, cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
			// Read into a local once, so the null check and the call below use the same service.
			IFeatureService service = this.Service;
			// With no service the command does nothing, and no features are read.
			if (service != null)
			{
				IFeature[] selectedFeatures = GetSelectedFeatures();
				service.CreateRemoteGroup(selectedFeatures);
			}
        }
    }
}

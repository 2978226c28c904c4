/*
 * Extends the active feature service check so an operation is allowed only when that service has a
 * selected feature.
 */
using DALLETRA.TransformFramework.Server;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
	internal class SoleSelectedFeatureArbiterDecorator : ActiveFeatureServiceArbiterDecorator
	{
		public SoleSelectedFeatureArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
			: base(arbiter, mediator, cache)
		{ }

		public IFeature SoleSelectedFeature
		{
			get
			{
				// Returns null when there is no service message, or when the service has no
				// selected feature.
				var service = Message;
				if (service != null)
				{
					return service.SelectedFeature;
				}
				return null;
			}
		}

		protected override bool CanExecuteInternal(object param)
		{
			// The base check runs first and returns early, so the selection is looked at only
			// after the base allows execution.
			if (base.CanExecuteInternal(param) == false)
			{
				return false;
			}

			return SoleSelectedFeature != null;
		}
	}
}

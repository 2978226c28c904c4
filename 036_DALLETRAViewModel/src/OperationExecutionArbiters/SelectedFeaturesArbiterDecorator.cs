/*
 * Two arbiter decorators that gate operations on the current selection of the active feature
 * service. The first requires at least one selected feature. The second builds on it and also
 * requires at least one selected feature to be a feature group.
 */
using System.Linq;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
	internal class SelectedFeaturesArbiterDecorator : ActiveFeatureServiceArbiterDecorator
	{
		public SelectedFeaturesArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
			: base(arbiter, mediator, cache)
		{
		}

		public IFeature[] SelectedFeatures
		{
			get
			{
				// Message is the feature service held by the base class; when it is null, this
				// property returns null.
				IFeatureService service = Message;
				if (service != null)
				{
					return service.SelectedFeatures;
				}

				return null;
			}
		}

		protected override bool CanExecuteInternal(object param)
		{
			// If the base check fails, the selection is never read.
			if (!base.CanExecuteInternal(param))
			{
				return false;
			}

			var features = SelectedFeatures;

			// Return true only if we have at least one feature.
			return features != null && features.Any();
		}
	}


	internal class SelectedFeatureGroupsArbiterDecorator : SelectedFeaturesArbiterDecorator
	{
		public SelectedFeatureGroupsArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
			: base(arbiter, mediator, cache)
		{
		}

		protected override bool CanExecuteInternal(object param)
		{
			if (!base.CanExecuteInternal(param))
			{
				return false;
			}

			// No null check is needed here: the base call already returned false when the
			// selection was null or empty.
			return SelectedFeatures.Any(f => f is IFeatureGroup);
		}
	}
}

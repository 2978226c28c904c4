/*
 * Narrows the sole-selected-feature check further: an operation is allowed only when the selected
 * feature is also an IFeatureGroup.
 */
using DALLETRA.TransformFramework.Server;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
	internal class SoleSelectedFeatureGroupArbiterDecorator : SoleSelectedFeatureArbiterDecorator
	{
		public SoleSelectedFeatureGroupArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
			: base(arbiter, mediator, cache)
		{ }

		public IFeatureGroup SoleSelectedFeatureGroup
		{
			// A selected feature that is not a group gives null here, and that makes
			// CanExecuteInternal return false.
			get { return SoleSelectedFeature as IFeatureGroup; }
		}

		protected override bool CanExecuteInternal(object param)
		{
			return base.CanExecuteInternal(param) && SoleSelectedFeatureGroup != null;
		}
	}
}

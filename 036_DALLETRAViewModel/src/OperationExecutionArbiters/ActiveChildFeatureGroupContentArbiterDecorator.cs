using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    /// <summary>
    /// OperationExecutionArbiter decorator that only allows execution when the active
    /// FeatureGroupContentViewModel belongs to a feature group that has a parent.
    /// </summary>
    internal sealed class ActiveChildFeatureGroupContentArbiterDecorator : ActiveFeatureGroupContentArbiterDecorator
    {
        /// <summary>
        /// Construct a ActiveChildFeatureGroupContentArbiterDecorator using a OperationExecutionArbiter
        /// to decorate, a IMediator, and a IMostRecentMessageCache.
        /// </summary>
        /// <param name="arbiter">The OperationExecutionArbiter to decorate.</param>
        /// <param name="mediator">The IMediator for this ActiveChildFeatureGroupContentArbiterDecorator.</param>
        /// <param name="cache">The the IMostRecentMesasgeCache to query message-availability before handling message.</param>
        public ActiveChildFeatureGroupContentArbiterDecorator(OperationExecutionArbiter arbiter,
            IMediator mediator, IMostRecentMessageCache cache)
            : base(arbiter, mediator, cache)
        {
        }

        /// <summary>
        /// Checks whether the ViewModel is a child ViewModel
        /// </summary>
        /// <param name="param">Any parameter.</param>
        /// <returns>Wether the decorated OperationExecutionArbitration logic can be executed with the specefied parameter.</returns>
        protected override bool CanExecuteInternal(object param)
        {
            // The inherited check runs first, and the active content and its feature group are
            // only inspected when that check allows execution.
            bool result = base.CanExecuteInternal(param);
            if (result)
            {
                FeatureGroupContentViewModel featureGroupContentViewModel = Message;
                // A feature group without a parent is top-level, so execution is refused for it
                // even when the base check passes.
                result = featureGroupContentViewModel.FeatureGroup.Parent != null;
            }
            // True only when both the base check and the parent test succeed.
            return result;
        }
    }
}

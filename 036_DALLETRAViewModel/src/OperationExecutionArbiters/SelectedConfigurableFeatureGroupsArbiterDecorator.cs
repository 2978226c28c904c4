/*
 * An arbiter decorator that narrows the selected-features check. The operation is allowed only if
 * the base condition holds and the selection contains at least one feature group that can be
 * configured.
 */
using System.Linq;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    internal class SelectedConfigurableFeatureGroupsArbiterDecorator : SelectedFeaturesArbiterDecorator
    {
        public SelectedConfigurableFeatureGroupsArbiterDecorator(
            MvvmCore.OperationExecutionArbiter arbiter, 
            MvvmCore.Contracts.IMediator mediator, 
            Services.Contracts.IMostRecentMessageCache cache) 
            : base(arbiter, mediator, cache) { }
        protected override bool CanExecuteInternal(object param)
        {
            // The base check runs first. The configurable-group filter is evaluated only when the
            // base check passes.
            return base.CanExecuteInternal(param) && GetSelectedConfigurableGroups().Any();
        }
        /// <summary>
        /// This keeps only the selected features that are IConfigurableFeatureGroup with
        /// CanConfigure true, in selection order. It returns an empty array when none qualify.
        /// </summary>
        public TransformFramework.Server.IConfigurableFeatureGroup[] GetSelectedConfigurableGroups()
        {
            return SelectedFeatures
                   .OfType<TransformFramework.Server.IConfigurableFeatureGroup>()
                   .Where(g => g.CanConfigure)
                   .ToArray();
        }
    }
}

using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// Reads the breakpoint state of an interruptible as <see cref="InterruptBehaviourStatus"/>
    /// flags for display.
    /// </summary>
    internal static class InterruptBehaviourHelper
    {
        /// <summary>
        /// None when there is no interrupt behaviour; otherwise Breakpoint, with Enabled when the
        /// behaviour is enabled and HasConditions when it does not stop every time.
        /// </summary>
        public static InterruptBehaviourStatus GetStatus(IInterruptible interruptible)
        {
            IInterruptBehaviour behaviour = interruptible == null ? null : interruptible.InterruptBehaviour;
            if (behaviour == null)
            {
                return InterruptBehaviourStatus.None;
            }
            InterruptBehaviourStatus status = InterruptBehaviourStatus.Breakpoint;
            if (behaviour.Enabled)
            {
                status |= InterruptBehaviourStatus.Enabled;
            }
            if (!behaviour.WillAlwaysBlockWhenEnabled)
            {
                status |= InterruptBehaviourStatus.HasConditions;
            }
            return status;
        }
    }
}

/*
 * Adds, edits or removes a breakpoint on one interruptible, and updates a component's runtime
 * breakpoint with a behaviour.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IBreakpointEditor
    {
        void AddBreakpoint(IInterruptible interruptible);
        void EditBreakpoint(IInterruptible interruptible);
        void RemoveBreakpoint(IInterruptible interruptible);
        void UpdateRuntimeBreakpoint(IHierarchicalComponent component, IInterruptBehaviour behaviour);
    }
}

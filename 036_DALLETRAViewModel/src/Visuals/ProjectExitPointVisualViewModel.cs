/*
 * Subclasses InnerExitPointVisualViewModel without adding members, forwarding the plug, undo adder
 * and mediator unchanged to its base constructor.
 */
namespace DALLETRA.ViewModel.Visuals
{
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.MvvmCore.Contracts;

    public class ProjectExitPointVisualViewModel : InnerExitPointVisualViewModel //PROJECT
    {
        /// <summary>
        /// Being internal, this constructor lets only code in the same assembly create instances.
        /// </summary>
        internal ProjectExitPointVisualViewModel(IPlug plug, IUndoableActionAdder adder, IMediator mediator) : base(plug, adder, mediator) { }
    }
}

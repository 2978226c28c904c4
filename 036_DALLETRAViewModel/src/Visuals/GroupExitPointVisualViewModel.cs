using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// Represents a ExitPointVisualViewModel that is created from a Group.
    /// </summary>
    public class GroupExitPointVisualViewModel : InnerExitPointVisualViewModel
    {
        /// <summary>
        /// Constructs a GroupExitPointVisualViewModel spercifying the corresponding Plug,
        /// a IUndoableActionAdder (to embedd undo-capabilities), and a Mediator to commmunicate
        /// with other ViewModels.
        /// </summary>
        /// <param name="plug">Underlying Plug of the ExitPointVisualViewModel.</param>
        /// <param name="adder">The IUndoableActionAdder that adds version control capabilities to the ViewModel</param>
        /// <param name="mediator">Mediator instance for communication over the ViewModels.</param>
        internal GroupExitPointVisualViewModel(IPlug plug, IUndoableActionAdder adder, IMediator mediator)
            : base(plug, adder, mediator)
        {
        }
    }
}

using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// View model for an entry point visual owned by a group feature. Only a single instance exists for each group feature and
    /// it's exit counterpart doesn't have an associated view model.
    /// </summary>
    public class GroupEntryPointVisualViewModel : InnerEntryPointVisualViewModel
    {
        /// <summary>
        /// Adds no behaviour of its own. Position and z-order are saved and loaded by the inherited
        /// InnerEntryPointVisualViewModel overrides.
        /// </summary>
        internal GroupEntryPointVisualViewModel(ISocket socket, IUndoableActionAdder adder, IMediator mediator, IBatchManager manager)
            : base(socket, adder, mediator, manager)
        {

        }
    }
}

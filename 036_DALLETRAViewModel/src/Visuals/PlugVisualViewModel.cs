/*
 * A hosted-connector visual view-model that only adds typed access to its model as a plug.
 */
namespace DALLETRA.ViewModel.Visuals
{
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.MvvmCore.Contracts;

    public class PlugVisualViewModel : HostedConnectorVisualViewModel
    {
        internal PlugVisualViewModel(IPlug plug, IUndoableActionAdder adder, IBatchManager batchManager, IMediator mediator)
            : base(plug, adder, batchManager, mediator)
        {
        }

        internal IPlug Plug
        {
            get
            {
                // The as cast gives null instead of throwing when Model is not an IPlug, so
                // callers must check the result.
                return Model as IPlug;
            }
        }
    }
}

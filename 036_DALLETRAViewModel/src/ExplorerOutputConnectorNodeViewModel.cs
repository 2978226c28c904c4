/*
 * An explorer tree node for an output connector. It keeps all connector behaviour from its inner
 * connector base and only sets its own category sequence number and icon name.
 */
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    public class ExplorerOutputConnectorNodeViewModel : ExplorerIOGroupInnerConnectorNodeViewModel
    {
        public ExplorerOutputConnectorNodeViewModel() { }
        internal ExplorerOutputConnectorNodeViewModel(
            TransformFramework.Server.IConnector connector,  ExplorerNodeViewModel parent,
            INameChanger nameChanger, MvvmCore.Contracts.IMediator mediator, IMessageBoxHelper helper)
            : base(connector, parent, nameChanger, mediator, helper) { }

        /// <summary>
        /// This returns 15, while signal input connector nodes return 20, so the two kinds of node
        /// get distinct category positions.
        /// </summary>
        public override int CategorySequenceNumber { get { return 15; } }
        public override string ImageName { get { return "BluePlugOnDisc16"; } }
    }
}

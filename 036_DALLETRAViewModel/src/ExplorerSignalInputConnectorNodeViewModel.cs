/*
 * An explorer tree node for a signal input connector. It takes all behaviour from the
 * inward-facing connector base and only sets its own category sequence number and icon name.
 */
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    public class ExplorerSignalInputConnectorNodeViewModel : ExplorerInwardFacingConnectorNodeViewModel
    {
        public ExplorerSignalInputConnectorNodeViewModel() { }
        internal ExplorerSignalInputConnectorNodeViewModel(
            TransformFramework.Server.IConnector connector,  ExplorerNodeViewModel parent,
           INameChanger nameChanger, MvvmCore.Contracts.IMediator mediator, IMessageBoxHelper helper) 
            : base(connector, parent, nameChanger, mediator, helper) { }

        /// <summary>
        /// This returns 20, while output connector nodes return 15, so the two kinds of node get
        /// distinct category positions.
        /// </summary>
        public override int CategorySequenceNumber { get { return 20; } }
        public override string ImageName { get { return "SignalInput"; } }
    }
}

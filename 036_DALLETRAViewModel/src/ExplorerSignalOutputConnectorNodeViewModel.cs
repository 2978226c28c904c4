/*
 * Gives an explorer tree connector node that reuses all behaviour of the inward-facing connector
 * node base and only supplies its own fixed category sequence number and image name.
 */
namespace DALLETRA.ViewModel
{
    public class ExplorerSignalOutputConnectorNodeViewModel : ExplorerInwardFacingConnectorNodeViewModel
    {
        public ExplorerSignalOutputConnectorNodeViewModel() : base()
        {
        }

        /// <summary>
        /// The dependencies go straight to the base unchanged, while the public parameterless
        /// constructor relies on the base's parameterless one.
        /// </summary>
        internal ExplorerSignalOutputConnectorNodeViewModel(DALLETRA.TransformFramework.Server.IConnector connector, ExplorerNodeViewModel parent, Services.Contracts.INameChanger nameChanger, MvvmCore.Contracts.IMediator mediator, Services.Contracts.IMessageBoxHelper helper)
            :
            base(connector, parent, nameChanger, mediator, helper)
        {
        }

        public override int CategorySequenceNumber
        {
            get
            {
                return 30;
            }
        }

        public override string ImageName
        {
            get
            {
                return "SignalOutput";
            }
        }
    }
}

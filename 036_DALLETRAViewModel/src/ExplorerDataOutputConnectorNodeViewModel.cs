/*
 * Specializes the inward-facing connector node for data output connectors, passing its
 * dependencies unchanged to the base class and supplying only a fixed category sequence number and
 * image name.
 */
namespace DALLETRA.ViewModel
{
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Services.Contracts;

    public class ExplorerDataOutputConnectorNodeViewModel : ExplorerInwardFacingConnectorNodeViewModel
    {
        /// <summary>
        /// Takes no connector or services; only the internal constructor hands these to the base
        /// class.
        /// </summary>
        public ExplorerDataOutputConnectorNodeViewModel() { }

        internal ExplorerDataOutputConnectorNodeViewModel(IConnector connector, ExplorerNodeViewModel parent, INameChanger nameChanger, 
            IMediator mediator, IMessageBoxHelper helper)
            : base(connector, parent, nameChanger, mediator, helper)
        {
        }

        /// <summary>
        /// Always 30, whatever the connector's state.
        /// </summary>
        public override int CategorySequenceNumber
        {
            get { return 30; }
        }

        public override string ImageName
        {
            get { return "DataOutput"; }
        }
    }
}

/*
 * Explorer tree nodes for connectors inside an IO group that the user can never delete. The
 * abstract base makes that rule, and the input-connector subclass only fixes its category number
 * and icon name. Both hand their connector, parent and services straight through to the
 * inner-connector base.
 */
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    public abstract class ExplorerIOGroupInnerConnectorNodeViewModel : ExplorerInnerConnectorNodeViewModel
    {
        protected ExplorerIOGroupInnerConnectorNodeViewModel() { }


        protected internal ExplorerIOGroupInnerConnectorNodeViewModel(IConnector connector, ExplorerNodeViewModel parent,
            INameChanger nameChanger, IMediator mediator, IMessageBoxHelper helper)
            : base(connector, parent, nameChanger, mediator, helper)
        {
        }


        public override bool CanDelete
        {
            get { return false; }
        }


        /// <summary>
        /// Left empty, so a deletion request leaves the model unchanged and adds nothing to the
        /// undo adder, which matches CanDelete returning false.
        /// </summary>
        internal override void PerformDeletionOnModel(IUndoableActionAdder adder) { }
    }


    public class ExplorerInputConnectorNodeViewModel : ExplorerIOGroupInnerConnectorNodeViewModel
    {
        public ExplorerInputConnectorNodeViewModel() { }


        internal ExplorerInputConnectorNodeViewModel(IConnector connector, ExplorerNodeViewModel parent,
            INameChanger nameChanger, IMediator mediator, IMessageBoxHelper helper)
            : base(connector, parent, nameChanger, mediator, helper)
        {
        }


        /// <summary>
        /// Every input connector node reports the fixed value 10, and subclasses keep it unless
        /// they override this.
        /// </summary>
        public override int CategorySequenceNumber
        {
            get { return 10; }
        }


        public override string ImageName
        {
            get { return "BlueSocketOnDisc16"; }
        }
    }
}

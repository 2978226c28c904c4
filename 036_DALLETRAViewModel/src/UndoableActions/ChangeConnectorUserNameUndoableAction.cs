/*
 * Undo step for a connector rename that switches the connector's user name between the old and new
 * values. The new name is read from the connector at construction, so the action must be created
 * after the rename has been applied, with the previous name passed in.
 */
using DALLETRA.ViewModel.UndoableActions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.UndoableActions
{
    sealed class ChangeConnectorUserNameUndoableAction : PropertyGridRefreshingUndoableAction
    {
        IConnector m_connector;
        string m_oldName;
        string m_newName;

        public ChangeConnectorUserNameUndoableAction(IConnector connector, string oldName, IMediator mediator)
            : base(TextResources.UndoableAction_ChangeConnectorUserName, mediator)
        {
            m_connector = connector;
            m_oldName = oldName;
            m_newName = connector.UserName;
        }

        protected override void RedoInternal()
        {
            m_connector.UserName = m_newName;
        }

        protected override void UndoInternal()
        {
            m_connector.UserName = m_oldName;
        }
    }
}

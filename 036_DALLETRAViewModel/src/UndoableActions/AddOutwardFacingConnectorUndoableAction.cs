/*
 * Undoable action whose Redo includes one connector in a configurable feature group and whose Undo
 * excludes it again. Its description is formatted from the connector's user name and the group's
 * name.
 */
using DALLETRA.MvvmCore.UndoRedo;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.UndoableActions
{
    internal sealed class AddOutwardFacingConnectorUndoableAction : UndoableActionBase
    {
        private IConnector[] m_connectors;
        private IConfigurableFeatureGroup m_group;

        /// <summary>
        /// The base call reads connector.UserName and group.Name, so a null argument throws before
        /// any field is set.
        /// </summary>
        public AddOutwardFacingConnectorUndoableAction(IConnector connector, IConfigurableFeatureGroup group)
            : base(string.Format(Resources.TextResources.UndoableAction_AddInwardFacingConnector, connector.UserName, group.Name))
        {
            // A one-element array, since Include and Exclude are given an IConnector array.
            this.m_connectors = new IConnector[] { connector };
            this.m_group = group;
        }

        public override void Redo()
        {
            this.m_group.Include(m_connectors);
        }

        public override void Undo()
        {
            this.m_group.Exclude(m_connectors);
        }
    }
}

/*
 * Undoable action that includes the given connectors in a configurable feature group on Redo and
 * excludes them again on Undo.
 */
using DALLETRA.MvvmCore.UndoRedo;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.UndoableActions
{
    internal sealed class IncludeOutwardFacingConnectorsUndoableAction : UndoableActionBase
    {
        /// <summary>
        /// The group must not be null, since its name is read for the description before the fields
        /// are set; the connector array is kept by reference, not copied.
        /// </summary>
        public IncludeOutwardFacingConnectorsUndoableAction(IConnector[] connectors, IConfigurableFeatureGroup group)
          : base(string.Format(
            Resources.TextResources.UndoableAction_IncludeInwardFacingConnectors,
            group.Name))
        {
            this.m_connectors = connectors;
            this.m_group = group;
        }

        #region Public methods

        public override void Redo()
        {
            this.m_group.Include(this.m_connectors);
        }

        public override void Undo()
        {
            this.m_group.Exclude(this.m_connectors);
        }

        #endregion

        #region Private fields

        IConnector[] m_connectors;
        IConfigurableFeatureGroup m_group;

        #endregion

    }
}

/*
 * Undoable exclusion of a set of connectors from a configurable feature group. Redo calls Exclude
 * and undo calls Include with the same stored array. The action's description is formatted from
 * the group's name.
 */
using System;
using DALLETRA.MvvmCore.UndoRedo;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.UndoableActions
{
    internal sealed class ExcludeOutwardFacingConnectorsUndoableAction : UndoableActionBase
    {
        private IConnector[] m_connectors;
        private IConfigurableFeatureGroup m_group;

        public ExcludeOutwardFacingConnectorsUndoableAction(IConnector[] connectors, IConfigurableFeatureGroup group)
            : base(String.Format(TextResources.UndoableAction_ExcludeInwardFacingConnectors, group.Name))
        {
            m_connectors = connectors;
            m_group = group;
        }

        public override void Redo()
        {
            m_group.Exclude(m_connectors);
        }

        public override void Undo()
        {
            m_group.Include(m_connectors);
        }
    }
}

/*
 * Undoable rename of a feature, constructed after the rename has happened. It records the caller's
 * old name and reads the feature's current name as the new one. Undo and redo each assign one of
 * the two names.
 */
using System;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.UndoableActions
{
    internal sealed class ChangeFeatureNameUndoableAction : PropertyGridRefreshingUndoableAction
    {
        private IFeature m_feature;
        private String m_oldName;
        private String m_newName;

        public ChangeFeatureNameUndoableAction(IFeature feature, String oldName, IMediator mediator)
            : base(TextResources.UndoableAction_ChangeFeatureName, mediator)
        {
            m_feature = feature;
            m_oldName = oldName;
            m_newName = feature.Name;
        }

        protected override void RedoInternal()
        {
            m_feature.Name = m_newName;
        }

        protected override void UndoInternal()
        {
            m_feature.Name = m_oldName;
        }
    }
}

/*
 * Undo record for adding a feature to a feature group. Its description is built from both names at
 * construction. Redo adds the same feature object to the same group, and Undo removes it.
 */
using System;
using DALLETRA.MvvmCore.UndoRedo;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.UndoableActions
{
    internal sealed class AddFeatureUndoableAction : UndoableActionBase
    {
        private IFeature m_feature;
        private IFeatureGroup m_featureGroup;

        public AddFeatureUndoableAction(IFeature feature, IFeatureGroup featureGroup)
            :
        base(String.Format (TextResources.UndoableAction_AddFeature, feature.Name, featureGroup.Name))
        {
            m_feature = feature;
            m_featureGroup = featureGroup;
        }

        public override void Redo()
        {
            m_featureGroup.Add(m_feature);
        }

        public override void Undo()
        {
            m_featureGroup.Remove(m_feature);
        }
    }
}

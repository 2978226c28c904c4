/*
 * Undoable action whose Redo removes a feature from its group and whose Undo adds it back. The
 * description formatted from both names and the mediator go to the base class, and the feature is
 * added to the list of delete targets.
 */
using System.Collections.Generic;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.UndoableActions
{
    internal sealed class RemoveFeatureUndoableAction : MediatorDiscardableUndoableAction
    {
        IFeature m_feature;
        IFeatureGroup m_featureGroup;

        /// <summary>
        /// feature.Name and featureGroup.Name are read in the base call, so a null argument throws
        /// before the fields are set.
        /// </summary>
        public RemoveFeatureUndoableAction(IFeature feature, IFeatureGroup featureGroup, IMediator mediator)
            : base(string.Format(Resources.TextResources.UndoableAction_RemoveFeature, feature.Name, featureGroup.Name), mediator)
        {
            this.m_feature = feature;
            this.m_featureGroup = featureGroup;
        }

        public override void Redo()
        {
            m_featureGroup.Remove(this.m_feature);
        }

        public override void Undo()
        {
            m_featureGroup.Add(this.m_feature);
        }

        #region Explicit Overrides

        /// <summary>
        /// Keeps the base targets and appends the removed feature after them.
        /// </summary>
        protected override void AddDeleteActionTargets(System.Collections.Generic.IList<object> list)
        {
            base.AddDeleteActionTargets(list);
            list.Add(this.m_feature);
        }
        #endregion
    }
}

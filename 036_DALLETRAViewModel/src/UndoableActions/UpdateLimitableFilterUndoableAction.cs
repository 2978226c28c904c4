/*
 * Undoable change of the filter on a limitable client, storing both the old and the new filter.
 * Redo applies the new filter and undo restores the old one; either may be null.
 */
using System;
using DALLETRA.Filters;
using DALLETRA.MvvmCore.UndoRedo;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.UndoableActions
{
    internal sealed class UpdateLimitableFilterUndoableAction<T> : UndoableActionBase
    {
        private ILimitable<T> m_client;
        private IFilter<T> m_oldFilter;
        private IFilter<T> m_newFilter;

        public UpdateLimitableFilterUndoableAction(ILimitable<T> client, IFilter<T> oldFilter, IFilter<T> newFilter)
            : base(GetName(oldFilter, newFilter))
        {
            m_client = client;
            m_oldFilter = oldFilter;
            m_newFilter = newFilter;
        }

        private static String GetName(IFilter<T> oldFilter, IFilter<T> newFilter)
        {
            String actionName;

            // Names the action by which filter is null. Null to a filter is an add, and a filter
            // to null is a remove. Both present, or both null, fall through to update.
            if (oldFilter == null && newFilter != null)
            {
                actionName = TextResources.UndoableAction_AddLimitableFilter;
            }
            else if (oldFilter != null && newFilter == null)
            {
                actionName = TextResources.UndoableAction_RemoveLimitableFilter;
            }
            else 
            {
                actionName = TextResources.UndoableAction_UpdateLimitableFilter;
            }

            return actionName;
        }

        public override void Redo()
        {
            m_client.Filter = m_newFilter;
        }

        public override void Undo()
        {
            m_client.Filter = m_oldFilter;
        }
    }
}

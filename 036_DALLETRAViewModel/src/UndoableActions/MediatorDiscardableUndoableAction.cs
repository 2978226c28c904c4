using System;
using System.Collections.Generic;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.UndoRedo;

namespace DALLETRA.ViewModel.UndoableActions
{
    /// <summary>
    /// Base class for an undo/redo action with the ability to discard things.
    /// </summary>
    abstract class MediatorDiscardableUndoableAction : UndoableActionBase
    {
        readonly IMediator m_mediator;

        /// <summary>
        /// Initializes the base class.
        /// </summary>
        /// <param name="name">The readable name of this undoable action.</param>
        /// <param name="mediator">The mediator, which is used for discarding.</param>
        protected MediatorDiscardableUndoableAction(string name, IMediator mediator)
            : base(name)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            m_mediator = mediator;
        }

        /// <summary>
        /// Discards the action.
        /// </summary>
        /// <exception cref="InvalidOperationException">The action is not discardable.</exception>
        protected sealed override void DiscardInternal()
        {
            // The base runs first, so its checks on whether the action can be discarded happen
            // before any objects are released.
            base.DiscardInternal();

            IList<object> list = new List<object>();
            AddDeleteActionTargets(list);
            // No message is sent when there is nothing to release, so actions without delete
            // targets stay silent.
            if (list.Count > 0)
            {
                // Colleagues receive the whole list in one notification rather than one message
                // per object.
                m_mediator.NotifyColleagues("DiscardModelObjects", list);
            }
        }

        /// <summary>
        /// When overridden in a derived class, adds objects that should be released when delete actions are discarded.
        /// </summary>
        /// <param name="list">The list to which objects should be added.</param>
        protected virtual void AddDeleteActionTargets(IList<object> list)
        {
        }
    }
}

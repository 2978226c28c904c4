/*
 * Base for named undo/redo actions: subclasses supply Undo, Redo and optional cleanup in
 * DiscardInternal, and Discard wraps that cleanup.
 */
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.MvvmCore.UndoRedo
{
    public abstract class UndoableActionBase : IUndoableAction, IDiscardable
    {
        public string Name { get; private set; }
        public abstract void Redo();
        public abstract void Undo();

        protected UndoableActionBase(string name)
        {
            Name = name;
        }

        public void Discard()
        {
            // If DiscardInternal throws, Discarded still becomes true and the exception propagates
            // to the caller.
            try
            {
                // discard implementation-specific
                DiscardInternal();
            }
            finally
            {
                // mark as discarded even if discard 
                // failed
                Discarded = true;
            }
        }

        protected virtual void DiscardInternal()
        {
        }

        public bool Discarded { get; private set; }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.MvvmCore.UndoRedo
{
    /// <summary>
    /// The undo history behind each undo service. Both stacks are observable collections whose
    /// first item is the top. Adding a new step empties the redo stack. Transactions nest: an
    /// inner commit becomes part of the outer transaction, and only the outermost commit puts a
    /// step on the undo stack.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IUndoManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UndoManager : IUndoManager
    {
        public UndoManager()
        {
        }

        public ICollection<IUndoableAction> UndoStack
        {
            get { return m_undoStack; }
        }

        public ICollection<IUndoableAction> RedoStack
        {
            get { return m_redoStack; }
        }

        public IUndoableAction NextUndoAction
        {
            get { return m_undoStack.Count > 0 ? m_undoStack[0] : null; }
        }

        public event EventHandler NextUndoActionChanged;

        public void StartTransaction(string name)
        {
            m_transactions.Push(new TransactionUndoableAction(name));
        }

        /// <summary>
        /// An undoable commit with at least one action records the transaction as one step; an
        /// empty or non-undoable one records nothing.
        /// </summary>
        public void CommitTransaction(bool undoable)
        {
            if (m_transactions.Count == 0)
                throw new InvalidOperationException("No transaction has been started.");

            var transaction = m_transactions.Pop();
            if (undoable && transaction.Actions.Count > 0)
            {
                Add(transaction);
            }
            else
            {
                transaction.Discard();
            }
        }

        /// <summary>
        /// Drops the actions recorded since the transaction started without reversing them: the
        /// changes stay made, but nothing of them is recorded.
        /// </summary>
        public void AbortTransaction()
        {
            if (m_transactions.Count == 0)
                throw new InvalidOperationException("No transaction has been started.");

            m_transactions.Pop().Discard();
        }

        public void Add(IUndoableAction action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            if (m_transactions.Count > 0)
            {
                m_transactions.Peek().Actions.Add(action);
                return;
            }

            DiscardAll(m_redoStack);
            m_redoStack.Clear();
            m_undoStack.Insert(0, action);
            OnNextUndoActionChanged();
        }

        /// <summary>
        /// Reverses the top step and moves it to the redo stack. Does nothing when there is none.
        /// </summary>
        public void Undo()
        {
            if (m_undoStack.Count == 0)
                return;

            var action = m_undoStack[0];
            action.Undo();
            m_undoStack.RemoveAt(0);
            m_redoStack.Insert(0, action);
            OnNextUndoActionChanged();
        }

        /// <summary>
        /// Repeats the top redo step and moves it back to the undo stack.
        /// </summary>
        public void Redo()
        {
            if (m_redoStack.Count == 0)
                return;

            var action = m_redoStack[0];
            action.Redo();
            m_redoStack.RemoveAt(0);
            m_undoStack.Insert(0, action);
            OnNextUndoActionChanged();
        }

        public void Clear()
        {
            bool hadNext = m_undoStack.Count > 0;
            DiscardAll(m_undoStack);
            DiscardAll(m_redoStack);
            m_undoStack.Clear();
            m_redoStack.Clear();
            if (hadNext)
            {
                OnNextUndoActionChanged();
            }
        }

        private static void DiscardAll(IEnumerable<IUndoableAction> actions)
        {
            foreach (var discardable in actions)
            {
                var d = discardable as IDiscardable;
                if (d != null)
                {
                    d.Discard();
                }
            }
        }

        private void OnNextUndoActionChanged()
        {
            var handler = NextUndoActionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The actions of one transaction, undone newest first and redone in their order. It
        /// enumerates them, so callers can reach the actions inside a recorded step.
        /// </summary>
        private sealed class TransactionUndoableAction : UndoableActionBase, IEnumerable<IUndoableAction>
        {
            public TransactionUndoableAction(string name)
                : base(name)
            {
            }

            public List<IUndoableAction> Actions
            {
                get { return m_actions; }
            }

            public override void Undo()
            {
                for (int i = m_actions.Count - 1; i >= 0; --i)
                {
                    m_actions[i].Undo();
                }
            }

            public override void Redo()
            {
                foreach (var action in m_actions)
                {
                    action.Redo();
                }
            }

            protected override void DiscardInternal()
            {
                DiscardAll(m_actions);
            }

            public IEnumerator<IUndoableAction> GetEnumerator()
            {
                return m_actions.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            private readonly List<IUndoableAction> m_actions = new List<IUndoableAction>();
        }

        private readonly SynchronisedObservableCollection<IUndoableAction> m_undoStack = new SynchronisedObservableCollection<IUndoableAction>();
        private readonly SynchronisedObservableCollection<IUndoableAction> m_redoStack = new SynchronisedObservableCollection<IUndoableAction>();
        private readonly Stack<TransactionUndoableAction> m_transactions = new Stack<TransactionUndoableAction>();
    }
}

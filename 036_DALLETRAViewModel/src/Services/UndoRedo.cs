using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.UndoableActions;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// The undo history of the editor, kept by an <see cref="IUndoManager"/>. On top of it this
    /// class can be switched off, refuses new actions while an undo or redo replays, undoes or
    /// redoes several steps as one batch without password prompts, tells the actions that asked
    /// when the replay is over, and keeps no more steps than the "NumberOfUndoableActions" setting.
    /// </summary>
    internal abstract class UndoRedo : IUndoRedo
    {
        #region Fields

        private IUndoManager m_undoManager;
        private IPasswordPromptNegationManager m_promptNegationManager;
        private IBatchManager m_batchManager;
        private IBaseSettingsStore m_store;

        #endregion

        #region Constructor

        protected UndoRedo(IUndoManager undoManager, IPasswordPromptNegationManager promptNegationManager,
            IBatchManager batchManager, IBaseSettingsStore store)
        {
            ArgumentValidator.CheckForNullReference(undoManager, "undoManager");
            ArgumentValidator.CheckForNullReference(promptNegationManager, "promptNegationManager");
            ArgumentValidator.CheckForNullReference(batchManager, "batchManager");
            ArgumentValidator.CheckForNullReference(store, "store");

            m_undoManager = undoManager;
            m_promptNegationManager = promptNegationManager;
            m_batchManager = batchManager;
            m_store = store;
            Enabled = true;

            store.ValueChanged += Store_ValueChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the services told when an undo or redo has finished.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<IPostUndoRedoService> PostUndoRedoServices { get; set; }

        public bool Enabled { get; set; }

        public bool UndoRedoInProgress { get; private set; }

        public ICollection<IUndoableAction> UndoStack
        {
            get { return m_undoManager.UndoStack; }
        }

        public ICollection<IUndoableAction> RedoStack
        {
            get { return m_undoManager.RedoStack; }
        }

        public IUndoableAction NextUndoAction
        {
            get { return m_undoManager.NextUndoAction; }
        }

        public event EventHandler NextUndoActionChanged
        {
            add { m_undoManager.NextUndoActionChanged += value; }
            remove { m_undoManager.NextUndoActionChanged -= value; }
        }

        #endregion

        #region Adding

        /// <summary>
        /// Adds the action unless recording is switched off or an undo or redo is replaying.
        /// </summary>
        public bool TryAdd(IUndoableAction action)
        {
            if (!Enabled || UndoRedoInProgress)
            {
                return false;
            }
            Add(action);
            return true;
        }

        public void Add(IUndoableAction action)
        {
            m_undoManager.Add(action);
            TrimUndoStack();
        }

        public void StartTransaction(string name)
        {
            m_undoManager.StartTransaction(name);
        }

        public void CommitTransaction(bool undoable)
        {
            m_undoManager.CommitTransaction(undoable);
            TrimUndoStack();
        }

        public void AbortTransaction()
        {
            m_undoManager.AbortTransaction();
        }

        public void Clear()
        {
            m_undoManager.Clear();
        }

        #endregion

        #region Undo and redo

        public void Undo()
        {
            Undo(1);
        }

        public void Redo()
        {
            Redo(1);
        }

        public void Undo(int count)
        {
            Replay(UndoStack, count, m_undoManager.Undo, s => s.PostUndoAction);
        }

        public void Redo(int count)
        {
            Replay(RedoStack, count, m_undoManager.Redo, s => s.PostRedoAction);
        }

        /// <summary>
        /// Replays up to count steps from the top of the stack as one batch, then calls back the
        /// replayed actions and the post undo-redo services.
        /// </summary>
        private void Replay(ICollection<IUndoableAction> stack, int count, Action step, Func<IPostUndoRedoService, Action> postAction)
        {
            count = Math.Min(count, stack.Count);
            if (count <= 0 || UndoRedoInProgress)
            {
                return;
            }
            IUndoableAction[] replayed = stack.Take(count).ToArray();
            UndoRedoInProgress = true;
            try
            {
                m_batchManager.Execute(() =>
                    m_promptNegationManager.PerformPromptFreeOperation(() =>
                    {
                        for (int i = 0; i < count; i++)
                        {
                            step();
                        }
                    }));
            }
            finally
            {
                UndoRedoInProgress = false;
            }
            foreach (var callback in GetCallbacks(replayed))
            {
                callback.OnUndoRedoComplete();
            }
            var services = PostUndoRedoServices;
            if (services != null)
            {
                foreach (var service in services)
                {
                    Action action = postAction(service);
                    if (action != null)
                    {
                        action();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the callbacks among the actions, looking inside those that gather others (a
        /// committed transaction).
        /// </summary>
        private static IEnumerable<IUndoRedoCallback> GetCallbacks(IEnumerable<IUndoableAction> actions)
        {
            foreach (var action in actions)
            {
                var callback = action as IUndoRedoCallback;
                if (callback != null)
                {
                    yield return callback;
                }
                var inner = action as IEnumerable<IUndoableAction>;
                if (inner != null)
                {
                    foreach (var innerCallback in GetCallbacks(inner))
                    {
                        yield return innerCallback;
                    }
                }
            }
        }

        #endregion

        #region Limit

        private void Store_ValueChanged(object sender, Events.EventArgs<string> e)
        {
            if (e.Data == UserSettingKeys.NumberOfUndoableActions)
            {
                TrimUndoStack();
            }
        }

        /// <summary>
        /// Drops the oldest steps beyond the number the user setting allows.
        /// </summary>
        private void TrimUndoStack()
        {
            ICollection<IUndoableAction> stack = UndoStack;
            int limit = m_store.GetValue<int>(UserSettingKeys.NumberOfUndoableActions);
            while (limit >= 0 && stack.Count > limit)
            {
                IUndoableAction oldest = stack.Last();
                stack.Remove(oldest);
                var discardable = oldest as IDiscardable;
                if (discardable != null)
                {
                    discardable.Discard();
                }
            }
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;

namespace DALLETRA.MvvmCore.Contracts
{
    /// <summary>
    /// Keeps the undo and redo history. Both stacks enumerate from the top: the first item of
    /// UndoStack is the one Undo reverses next.
    /// </summary>
    public interface IUndoManager
    {
        ICollection<IUndoableAction> UndoStack { get; }
        ICollection<IUndoableAction> RedoStack { get; }

        /// <summary>
        /// The action Undo would reverse next; null when there is none.
        /// </summary>
        IUndoableAction NextUndoAction { get; }
        event EventHandler NextUndoActionChanged;

        /// <summary>
        /// Actions added until the matching commit are gathered into one step with this name.
        /// The recorded step enumerates them as IEnumerable&lt;IUndoableAction&gt;.
        /// </summary>
        void StartTransaction(string name);
        void CommitTransaction(bool undoable);
        /// <summary>
        /// Ends the transaction recording nothing; its actions are dropped, not undone.
        /// </summary>
        void AbortTransaction();

        void Add(IUndoableAction action);
        void Undo();
        void Redo();
        void Clear();
    }
}

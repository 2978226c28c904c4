/*
 * Records undoable work for a project: an operation runs inside a named transaction that may be
 * marked not undoable, or an action of type T is built from args and added.
 */
using System;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IUndoableActionAdder
    {
        void PerformOperationWithinUndoableTransaction(string name, bool undoable, Func<bool> operation);
        bool TryAddUndoableAction<T>(params object[] args) where T : IUndoableAction;
        IUndoRedo UndoRedo{get;}
    }
}

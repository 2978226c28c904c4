/*
 * Extends the undo manager with an enabled switch, an in-progress flag, a try-add returning bool,
 * and undo or redo by a step count.
 */
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IUndoRedo : IUndoManager
    {
        bool Enabled { get; set; }
        bool UndoRedoInProgress { get; }
        bool TryAdd(IUndoableAction action);
        void Undo(int count);
        void Redo(int count);
    }
}

namespace DALLETRA.ViewModel.UndoableActions
{
    /// <summary>
    /// Implemented by an undoable action that needs to act once the whole undo or redo it took
    /// part in has finished.
    /// </summary>
    public interface IUndoRedoCallback
    {
        void OnUndoRedoComplete();
    }
}

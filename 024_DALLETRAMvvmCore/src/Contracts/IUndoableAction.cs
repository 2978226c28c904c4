namespace DALLETRA.MvvmCore.Contracts
{
    /// <summary>
    /// One step of the undo history. Name is what the undo and redo lists show.
    /// </summary>
    public interface IUndoableAction
    {
        string Name { get; }
        void Undo();
        void Redo();
    }
}

using System;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Work to do once an undo or a redo has finished, such as refreshing views of the values it
    /// changed.
    /// </summary>
    public interface IPostUndoRedoService
    {
        Action PostUndoAction { get; }
        Action PostRedoAction { get; }
    }
}

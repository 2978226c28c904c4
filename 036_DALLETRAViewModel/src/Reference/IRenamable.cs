namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// Interface to force implementation of initiate and cancel rename capability.
    /// Allows <see cref="RenamableDataTemplate"/> to force the switch to rename mode.
    /// </summary>
    public interface IRenamable
    {
        /// <summary>
        /// Performs necessary initiation for rename, such as backup old data.
        /// </summary>
        void Rename();
    }
}

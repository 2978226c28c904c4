namespace DALLETRA.ViewModel.Services.Contracts
{
    /// <summary>
    /// A default instance reports no file selected and a null path.
    /// </summary>
    public struct FileSelectionResult
    {
        /// <summary>
        /// There are two possible scenarios:
        /// 1. File selected
        /// 2. File not selected because the user rejected the selection
        /// </summary>
        public bool FileSelected { get; set; }

        /// <summary>
        /// Current intended use is only when there is only one file to select from.
        /// </summary>
        public string FilePathAndName { get; set; }
    }
}

using MEFedMVVM.ViewModelLocator;
using Microsoft.Win32;
using DALLETRA.ViewModel.Services.Contracts;
using System.ComponentModel.Composition;
using System.Windows;

namespace DALLETRA.ProjectEditor.Services
{
    /// <summary>
    /// Provides members for selecting a file to open/save.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IFileSelector))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class FileSelector : IFileSelector
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FileSelector"/>.
        /// </summary>
        public FileSelector()
        { }

        /// <summary>
        /// Gets the path and name of a file to open.
        /// </summary>
        /// <param name="initialDirectory">The initial directory.</param>
        /// <param name="description">The file description.</param>
        /// <param name="fileName">The default file name.</param>
        /// <param name="extension">The file extension.</param>
        /// <param name="forOpening">A value indicating whether we're selecting a file to 
        /// open or save.</param>
        /// <returns>The result of the selection.</returns>
        public FileSelectionResult SelectFile(string initialDirectory, string description, string fileName, string extension, bool forOpening)
        {
            FileDialog fDlg = GetDialog(initialDirectory, description, extension, fileName, forOpening);
            // ShowDialog returns null or false on cancel; only true counts as a selection.
            bool? result = fDlg.ShowDialog(Application.Current.MainWindow);

            bool fileSelected = (result == true);

            return new FileSelectionResult
            {
                FileSelected = fileSelected,
                FilePathAndName = fileSelected ? fDlg.FileName : string.Empty,
            };
        }

        private FileDialog GetDialog(string initialDirectory, string description, string extension, string fileName, bool forOpening)
        {
            FileDialog fDlg;
            if (forOpening)
                fDlg = new OpenFileDialog();
            else
                fDlg = new SaveFileDialog();

            fDlg.InitialDirectory = initialDirectory;
            fDlg.FileName = fileName;
            fDlg.DefaultExt = extension;
            // Builds a single-entry filter; for description "Projects" and extension "abs" it
            // gives "Projects|*.abs". The extension is passed without a leading dot.
            fDlg.Filter = string.Format("{0}|*.{1}", description, extension);
            return fDlg;
        }
    }
}

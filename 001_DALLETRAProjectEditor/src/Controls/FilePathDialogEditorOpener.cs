/*
 * Lets the user pick a file with a standard open-file dialog and stores the choice in the FilePath
 * dependency property. ShowDialog seeds the dialog from the current FilePath: initial directory,
 * filter description, extensions and file name. It shows the dialog over the window found by
 * FirstAncestor and, on OK, assigns a FilePath whose Path is the chosen file. GetDialog builds the
 * dialog, using FormatExtensions for the filter and GetDefaultExtension for the default extension.
 */
using System.Linq;
using System.Windows;

using Microsoft.Win32;

using DALLETRA.Common;
using DALLETRA.WpfCommon;

namespace DALLETRA.ProjectEditor.Controls
{
    public sealed class FilePathDialogEditorOpener : DialogEditorOpener
    {
        #region Instantiation

        public FilePathDialogEditorOpener()
        {
        }

        #endregion Instantiation

        #region Properties

        public static readonly DependencyProperty FilePathProperty =
            DependencyProperty.Register(
                "FilePath",
                typeof(FilePath),
                typeof(FilePathDialogEditorOpener));

        public FilePath FilePath
        {
            get { return (FilePath)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        #endregion Properties

        #region Utility Methods

        protected override void ShowDialog()
        {
            FilePath target = FilePath;

            FileDialog dialog;
            if (target == null)
            {
                dialog = GetDialog(null, null, null, null);
            }
            else
            {
                // Only the file name part of the stored path pre-fills the dialog; the folder
                // comes from InitialDirectory instead.
                string fileName = System.IO.Path.GetFileName(target.Path);
                dialog = GetDialog(target.InitialDirectory, target.Description, target.Extensions, fileName);
            }

            Window window = this.FirstAncestor<Window>();
            // ShowDialog returns a nullable bool, so cancelling or closing the dialog leaves
            // FilePath as it was.
            if (dialog.ShowDialog(window) == true)
            {
                FilePath newFilePath;
                // With no earlier value only Path is set; otherwise the chosen path is set on a
                // clone of target and the clone is assigned.
                if (target == null)
                {
                    newFilePath = new FilePath { Path = dialog.FileName };
                }
                else
                {
                    newFilePath = target.Clone();
                    newFilePath.Path = dialog.FileName;
                }

                FilePath = newFilePath;
            }
        }

        private FileDialog GetDialog(string initialDirectory, string description, string[] extensions, string fileName)
        {
            FileDialog dialog = new OpenFileDialog();

            dialog.InitialDirectory = initialDirectory;
            dialog.FileName = fileName;
            dialog.DefaultExt = GetDefaultExtension(extensions);
            // A filter is set only when both description and extensions are given; for example
            // "Data files" with {"xml","csv"} gives "Data files|*.xml;*.csv" and default extension
            // "xml".
            if (description != null && extensions != null)
            {
                dialog.Filter = string.Format("{0}|{1}", description, FormatExtensions(extensions));
            }

            return dialog;
        }

        private static string FormatExtensions(string[] extensions)
        {
            if (extensions == null || !extensions.Any())
            {
                return string.Empty;
            }

            // Each extension becomes "*.ext;", so the joined string ends in one semicolon that the
            // next line drops.
            string filter = string.Concat(extensions.Select(s => string.Format("*.{0};", s)));
            return filter.Remove(filter.Length - 1); // remove trailing semi-colon
        }

        private static string GetDefaultExtension(string[] extensions)
        {
            // A null or empty extension list gives an empty default extension rather than null.
            string first = extensions == null ? null : extensions.FirstOrDefault();
            return first ?? string.Empty;
        }

        #endregion Utility Methods
    }
}

using System;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace DALLETRA.WpfCommon
{
    /// <summary>
    /// Shows the WinForms folder browser as a dialog owned by a WPF window, with WPF's
    /// <c>bool?</c> dialog result.
    /// </summary>
    public sealed class WinFormsFolderBrowserDialogAdapter
    {
        public string SelectedPath { get; set; }

        public bool ShowNewFolderButton { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Shows the dialog; true when a folder was chosen (then in <see cref="SelectedPath"/>),
        /// false when it was cancelled.
        /// </summary>
        public bool? ShowDialog(Window owner)
        {
            using (var dialog = new Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = SelectedPath ?? string.Empty;
                dialog.ShowNewFolderButton = ShowNewFolderButton;
                dialog.Description = Description ?? string.Empty;

                Forms.DialogResult result = owner == null
                    ? dialog.ShowDialog()
                    : dialog.ShowDialog(new Win32Window(new WindowInteropHelper(owner).Handle));
                if (result != Forms.DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }

        private sealed class Win32Window : Forms.IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}

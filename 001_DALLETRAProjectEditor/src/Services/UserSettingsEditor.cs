/*
 * Opens the user settings window as a modal dialog owned by the application's main window and
 * returns once the user closes it; nothing is read back from the window here.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Composition;
using System.Windows;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ProjectEditor.Services
{
    [ExportService(ServiceType.Both, typeof(IUserSettingsEditor))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class UserSettingsEditor : IUserSettingsEditor
    {
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Dialog is disposed when closed.")]
        public void Open()
        {
            var dialog = new UserSettingsWindow { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();
        }
    }
}

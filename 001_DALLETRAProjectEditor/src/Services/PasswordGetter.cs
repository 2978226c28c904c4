/*
 * Asks for a password in a modal window owned by the main window and titled with caption. After OK
 * it returns the Password of the window's DataContext if that is an IPassword. Otherwise, and on
 * cancel, it returns null.
 */
using System.Security;
using System.ComponentModel.Composition;
using System.Windows;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ProjectEditor.Services
{
    [ExportService(ServiceType.Both, typeof(IPasswordGetter))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class PasswordGetter : IPasswordGetter
    {
        public SecureString GetPassword(string caption)
        {
            var window = new PasswordGetterWindow { Owner = Application.Current.MainWindow, Title = caption };
            bool? result = window.ShowDialog();
            if (result == true)
            {
                var password = window.DataContext as IPassword;
                return password != null ? password.Password : null;
            }

            return null;
        }
    }
}

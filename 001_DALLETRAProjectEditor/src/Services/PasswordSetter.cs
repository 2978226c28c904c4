using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Data;

namespace DALLETRA.ProjectEditor.Services
{
    /// <summary>
    /// Provides members for specifying a new password.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(IPasswordSetter))]
    internal sealed class PasswordSetter : IPasswordSetter
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PasswordSetter"/>.
        /// </summary>
        public PasswordSetter()
        { }

        /// <summary>
        /// Sets the password.</summary>
        /// <param name="caption">The caption.</param>
        /// <param name="acquireExisting">A value indicating whether the existing password must 
        /// first be entered.</param>
        /// <returns>
        /// The password information if successful; otherwise <c>null</c>.
        /// </returns>
        public IPasswordInfo SetPassword(string caption, bool acquireExisting)
        {
            PasswordSetterWindow window = new PasswordSetterWindow();
            window.Owner = Application.Current.MainWindow;
            window.Title = caption;

            // The binding is set before the property is assigned, so the assignment below flows
            // through TwoWay to OldPasswordRequired on the data context.
            Binding binding = new Binding("OldPasswordRequired");
            binding.Mode = BindingMode.TwoWay;
            window.SetBinding(PasswordSetterWindow.PromptForOldPasswordProperty, binding);
            window.PromptForOldPassword = acquireExisting;

            // Cancelling, or closing the window without accepting, returns null.
            if (window.ShowDialog() != true)
                return null;
            else
                return window.DataContext as IPasswordInfo;
        }
    }
}

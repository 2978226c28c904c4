using System.Windows;

using DALLETRA.DataAccessConfiguration;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ProjectEditor.Services
{
    /// <summary>
    /// Gets a connection string through a modal <typeparamref name="TWindow"/> owned by the main
    /// window. The window's DataContext must be an IConnectionString; it starts out with the
    /// original value, and its ConnectionString is the result when the dialog is accepted.
    /// </summary>
    internal abstract class ConnectionStringProvider<TWindow> : IConnectionStringProvider
        where TWindow : Window, new()
    {
        public ConnectionStringProviderResult GetConnectionString(string originalValue, string caption)
        {
            TWindow window = new TWindow { Owner = Application.Current.MainWindow };
            if (caption != null)
                window.Title = caption;

            var connectionString = (IConnectionString)window.DataContext;
            connectionString.ConnectionString = originalValue;

            if (window.ShowDialog() != true)
                return new ConnectionStringProviderResult(false, originalValue);

            return new ConnectionStringProviderResult(true, connectionString.ConnectionString);
        }
    }
}

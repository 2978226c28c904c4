using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.DataAccessConfiguration;

namespace DALLETRA.ProjectEditor.Services
{
    /// <summary>
    /// Exported under the contract name SqlConnectionStringProvider, which the SQL configuration
    /// provider template imports. All behavior comes from the base class, using
    /// SqlConnectionStringWindow.
    /// </summary>
    [ExportService(ServiceType.Both, "SqlConnectionStringProvider", typeof(IConnectionStringProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SqlConnectionStringProvider : ConnectionStringProvider<SqlConnectionStringWindow>
    {
    }
}

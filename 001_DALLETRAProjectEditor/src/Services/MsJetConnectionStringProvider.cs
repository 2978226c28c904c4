/*
 * Exports a shared IConnectionStringProvider under the contract name
 * MsJetConnectionStringProvider, with all behaviour inherited from ConnectionStringProvider over
 * MsJetConnectionStringWindow.
 */
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.DataAccessConfiguration;

namespace DALLETRA.ProjectEditor.Services
{
    [ExportService(ServiceType.Both, "MsJetConnectionStringProvider", typeof(IConnectionStringProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class MsJetConnectionStringProvider : ConnectionStringProvider<MsJetConnectionStringWindow>
    {
    }
}

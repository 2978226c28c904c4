namespace DALLETRA.ViewModel.Services.Contracts
{
    /// <summary>
    /// The connector and connection services of one canvas together: what the reroute and
    /// disconnect commands act on, whether connectors or connections are selected.
    /// </summary>
    public interface IConnectorConnectionService : IConnectorService, IConnectionService
    {
    }
}

/*
 * Reads the single and multiple connector selection, lists connected connectors and connection
 * candidates, and reroutes or disconnects, each either for one connector or for an array.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IConnectorService
    {
        IConnector SelectedConnector { get; }
        IConnector[] SelectedConnectors { get; }
        IConnector[] GetConnectedConnectors(IConnector connector);
        IConnector[] GetCandidatesForConnection(IConnector connector);
        void RerouteConnections(IConnector connector);
        void RerouteConnections(IConnector[] connectors);
        void Disconnect(IConnector connector);
        void Disconnect(IConnector[] connectors);
    }
}

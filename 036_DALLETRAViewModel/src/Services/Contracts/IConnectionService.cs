/*
 * Exposes the selected connections and reroutes either a given array of connections or all of
 * them.
 */
using DALLETRA.TransformFramework.Connections;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IConnectionService
    {
        Connection[] SelectedConnections { get; }
        void RerouteConnections(Connection[] connections);
        void RerouteAllConnections();
    }
}

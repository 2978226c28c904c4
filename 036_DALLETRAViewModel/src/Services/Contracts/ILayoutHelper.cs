/*
 * Lays out entity connections, with an optional anchor that defaults to null.
 */
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ILayoutHelper
    {
        void Layout(EntityConnections[] connections, ILocatable anchor = null);
    }
}

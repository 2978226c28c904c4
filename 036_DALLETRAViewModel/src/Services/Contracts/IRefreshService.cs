/*
 * Declares one call that refreshes an IRefreshable using a caller-chosen RefreshStrategy.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IRefreshService
    {
        void Refresh(IRefreshable refreshable, RefreshStrategy strategy);
    }
}

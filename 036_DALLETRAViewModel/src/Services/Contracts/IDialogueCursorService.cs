/*
 * Monitor takes a view status object for the service to watch.
 */
using Cinch;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IDialogueCursorService
    {
        void Monitor(IViewAwareStatus status);
    }
}

// Stand-in for Cinch v2, written from DALLETRA's callers: tells a view model when its view is
// loaded, unloaded, and when the view's window is activated or deactivated.
using System;

namespace Cinch
{
    public interface IViewAwareStatus
    {
        event Action ViewLoaded;

        event Action ViewUnloaded;

        event Action ViewActivated;

        event Action ViewDeactivated;
    }
}

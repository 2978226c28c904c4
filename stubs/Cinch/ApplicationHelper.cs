// Stand-in for Cinch v2, written from DALLETRA's callers: lets the dispatcher run the work queued
// on the current thread (layout, rendering, input) before the caller continues.
using System.Windows.Threading;

namespace Cinch
{
    public static class ApplicationHelper
    {
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f =>
                {
                    ((DispatcherFrame)f).Continue = false;
                    return null;
                }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}

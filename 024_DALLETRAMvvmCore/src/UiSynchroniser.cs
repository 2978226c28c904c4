using System;
using System.Windows.Threading;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// Runs work on the UI thread. Until a UI thread is registered, or when already on it, the
    /// action runs at once on the calling thread; otherwise the caller waits while the UI thread
    /// runs it.
    /// </summary>
    public static class UiSynchroniser
    {
        /// <summary>
        /// Makes the calling thread's dispatcher the UI dispatcher.
        /// </summary>
        public static void RegisterUiThread()
        {
            s_dispatcher = Dispatcher.CurrentDispatcher;
        }

        public static void Synchronise(Action action)
        {
            var dispatcher = s_dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        private static volatile Dispatcher s_dispatcher;
    }
}

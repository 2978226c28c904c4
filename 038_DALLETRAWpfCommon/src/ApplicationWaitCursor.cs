using System;
using System.Windows;
using System.Windows.Input;

namespace DALLETRA.WpfCommon
{
    /// <summary>
    /// Shows the wait cursor over the whole application from construction until disposal, then
    /// puts back the cursor override that was in place before.
    /// </summary>
    public sealed class ApplicationWaitCursor : IDisposable
    {
        private Cursor m_previousCursor;
        private bool m_disposed;

        public ApplicationWaitCursor()
        {
            OnUiThread(() =>
            {
                m_previousCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
            });
        }

        public void Dispose()
        {
            if (m_disposed)
                return;
            m_disposed = true;
            OnUiThread(() => Mouse.OverrideCursor = m_previousCursor);
        }

        // The cursor override belongs to the application's UI thread; callers may be on another.
        private static void OnUiThread(Action action)
        {
            Application application = Application.Current;
            if (application != null && !application.Dispatcher.CheckAccess())
                application.Dispatcher.Invoke(action);
            else
                action();
        }
    }
}

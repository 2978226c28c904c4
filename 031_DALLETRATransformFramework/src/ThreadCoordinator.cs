using System;
using System.Reflection;
using System.Threading;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// Runs work for the features of the current application domain on threads of its own, and
    /// reports every error a worker thread throws through <see cref="ErrorThrown"/>. There is one
    /// coordinator per application domain; work is only started between <see cref="Start"/> and
    /// <see cref="Stop"/>.
    /// </summary>
    public sealed class ThreadCoordinator : IDisposable
    {
        #region Fields

        private static readonly object s_lockObj = new object();
        private static ThreadCoordinator s_coordinator;

        private readonly object m_lockObj = new object();
        private bool m_running;
        private bool m_disposed;

        #endregion

        #region Constructors

        private ThreadCoordinator()
        {
        }

        /// <summary>
        /// Gets the coordinator of the current application domain; a new one is made when the
        /// previous one has been disposed.
        /// </summary>
        public static ThreadCoordinator GetCoordinator()
        {
            lock (s_lockObj)
            {
                if (s_coordinator == null || s_coordinator.m_disposed)
                {
                    s_coordinator = new ThreadCoordinator();
                }
                return s_coordinator;
            }
        }

        #endregion

        /// <summary>
        /// Raised on the worker thread when the work it runs throws.
        /// </summary>
        public event EventHandler<ErrorEventArgs> ErrorThrown;

        /// <summary>
        /// Allows work to be started.
        /// </summary>
        public void Start()
        {
            lock (m_lockObj)
            {
                if (m_disposed)
                    throw new ObjectDisposedException(GetType().Name);
                m_running = true;
            }
        }

        /// <summary>
        /// Stops work from being started; work already running carries on.
        /// </summary>
        public void Stop()
        {
            lock (m_lockObj)
            {
                m_running = false;
            }
        }

        /// <summary>
        /// Runs <paramref name="callback"/> with <paramref name="state"/> on a new thread. Nothing
        /// is run while the coordinator is stopped.
        /// </summary>
        public void StartNewThread(WaitCallback callback, object state)
        {
            lock (m_lockObj)
            {
                if (!m_running)
                    return;
            }

            var thread = new Thread(() => Run(callback, state));
            thread.IsBackground = true;
            thread.Name = "ThreadCoordinator";
            thread.Start();
        }

        private void Run(WaitCallback callback, object state)
        {
            try
            {
                callback(state);
            }
            catch (TransformException ex)
            {
                OnErrorThrown(new ErrorEventArgs(ex));
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // Work that sends its input by reflection gets the feature's exception wrapped.
                Exception inner = ex.InnerException;
                OnErrorThrown(new ErrorEventArgs(inner as TransformException ?? new TransformException(inner.Message, inner)));
            }
            catch (Exception ex) when (!(ex is ThreadAbortException))
            {
                // Other exceptions are reported in the same way rather than ending the process.
                OnErrorThrown(new ErrorEventArgs(new TransformException(ex.Message, ex)));
            }
        }

        private void OnErrorThrown(ErrorEventArgs e)
        {
            EventHandler<ErrorEventArgs> handler = ErrorThrown;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            lock (m_lockObj)
            {
                m_running = false;
                m_disposed = true;
            }
            ErrorThrown = null;
        }

        #endregion
    }
}

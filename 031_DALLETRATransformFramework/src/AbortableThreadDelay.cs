using System;
using System.Threading;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// Provides a mechanism akin to <see cref="Thread.Sleep(int)"/>, but one capable of being aborted.
    /// </summary>
    /// <remarks>
    /// This class and instances of such are unusual in that each individual instance is designed
    /// for single use -- only one invocation of <see cref="Delay(int)"/> may be invoked on a given instance.
    /// </remarks>
    public sealed class AbortableThreadDelay
    {
        private ManualResetEvent m_waitHandle;
        private object m_lockObj = new object();

        /// <summary>
        /// Initiates a new instance with default behaviour.
        /// </summary>
        public AbortableThreadDelay()
        {
        }

        /// <summary>
        /// Delays the current thread for the specified number of milliseconds, or until aborted.
        /// </summary>
        /// <param name="milliseconds">The number of milliseconds to delay, where <c>0</c> results in
        /// the immediate return, or <c>-1</c> results in an indefinite wait until aborted.</param>
        public void Delay(int milliseconds)
        {
            // The check and creation share a lock, so a second concurrent Delay throws instead of
            // sharing the handle.
            lock(m_lockObj)
            {
                if(m_waitHandle == null)
                {
                    m_waitHandle = new ManualResetEvent(false);
                }
                else
                {
                    throw new InvalidOperationException("Another thread is currently being blocked.  Use a new AbortableThreadDelay instance instead.");
                }
            }

            try
            {
                // The return value is ignored, so the caller cannot tell an abort from an expired
                // timeout.
                m_waitHandle.WaitOne(milliseconds);
            }
            finally
            {
                // Closing and clearing the handle lets Delay be called again once it returns,
                // despite the single-use remark.
                m_waitHandle.Close();
                m_waitHandle = null;
            }
        }

        /// <summary>
        /// Aborts any thread resulting from a blocking invocation of <see cref="Delay(int)"/>.
        /// </summary>
        public void Abort()
        {
            // Abort with no Delay in progress does nothing and is not remembered for a later
            // Delay.
            ManualResetEvent waitHandle;

            lock(m_lockObj)
            {
                waitHandle = m_waitHandle;

                if(waitHandle != null)
                {
                    try
                    {
                        // Set can race with Close in Delay's finally block; the resulting
                        // ObjectDisposedException is ignored.
                        waitHandle.Set();
                    }
                    catch(ObjectDisposedException)
                    {
                    }
                }
            }
        }
    }
}

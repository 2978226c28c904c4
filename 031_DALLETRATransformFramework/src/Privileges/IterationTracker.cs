using System;

using DALLETRA.Common;

namespace DALLETRA.TransformFramework.Privileges
{
    /// <summary>
    /// Tracks the number of available iterations.
    /// </summary>
    /// <seealso cref="DALLETRA.Common.SyncCoordinator"/>
    [Serializable()]
    public class IterationTracker : SyncCoordinator
    {
        /// <summary>
        /// The remaining count is not serialised; OnDeserialized resets it from the allowed count.
        /// </summary>
        [NonSerialized]
        private int m_remainingIterations;
        private int m_allowedIterations;

        /// <summary>
        /// Initiate a new tracker allowing a single iteration.
        /// </summary>
        public IterationTracker()
            : this(1)
        {
        }

        /// <summary>
        /// Initialises a new instance with the given input parameter(s).
        /// </summary>
        /// <param name="allowedIterations">The allowed iterations.</param>
        public IterationTracker(int allowedIterations)
        {
            this.AllowedIterations = allowedIterations;
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            this.Reset();
        }

        /// <summary>
        /// Resets the remaining iterations.
        /// </summary>
        public void Reset()
        {
            lock(this.SyncLock)
            {
                m_remainingIterations = m_allowedIterations;
            }
        }

        /// <summary>
        /// Gets or sets the allowed iterations.
        /// </summary>
        public int AllowedIterations
        {
            get
            {
                lock(this.SyncLock)
                {
                    return m_allowedIterations;
                }
            }

            set
            {
                // Rejects values below zero; zero is accepted and makes CanIterate always return
                // false.
                ArgumentValidator.CheckForIndexOutOfRange(value, 0, "value");

                lock(this.SyncLock)
                {
                    m_allowedIterations = value;
                    // Setting the allowance also restarts the countdown, discarding any iterations
                    // already used.
                    m_remainingIterations = value;
                }
            }
        }

        /// <summary>
        /// Returns a boolean indicating whether further iterations are allowed.
        /// </summary>
        /// <returns>
        ///   <see langword="true" />, if iterations are remaining; <see langword="false" />, otherwise.
        /// </returns>
        public bool CanIterate()
        {
            lock(this.SyncLock)
            {
                // Check and decrement share one lock, so with 3 allowed exactly three calls across
                // all threads return true.
                bool canIterate = m_remainingIterations > 0;

                if(canIterate)
                {
                    m_remainingIterations--;
                }

                return canIterate;
            }
        }
    }
}

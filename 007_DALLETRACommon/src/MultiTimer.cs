/*
 * Keeps a fixed number of independent stopwatches, each adding up time over repeated start and
 * stop spans measured with DateTime.Now. Every public member locks on SyncLock from the base
 * class. The bulk start, stop and read methods take one timestamp, so all timers use the same
 * instant. Starting a running timer or stopping a stopped one does nothing. The count can change
 * only before any timer has started or after Reset, and changing it clears all accumulated time.
 */
namespace DALLETRA.Common
{
    using System;

    [Serializable]
    public class MultiTimer : SyncCoordinator
    {
        [Serializable]
        private struct TimerInfo
        {
            public TimeSpan AccumulatedTime;
            public bool IsActive;
            public DateTime StartTime;
        }

        /// <summary>
        /// Holds one entry per timer; Reset replaces it with zeroed entries.
        /// </summary>
        private MultiTimer.TimerInfo[] m_timers;
        /// <summary>
        /// Any start sets this and only Reset clears it; stopping does not. While it is set,
        /// NumberOfTimers ignores new values.
        /// </summary>
        private bool m_isActive;

        /// <summary>
        /// Defaults to a single timer.
        /// </summary>
        public MultiTimer() : this(1)
        {
        }

        private int m_numberOfTimers = 1;
        public MultiTimer(int numberOfTimers)
        {
            this.NumberOfTimers = numberOfTimers;
        }

        public int NumberOfTimers
        {
            get
            {
                lock (this.SyncLock)
                {
                    return this.m_numberOfTimers;
                }
            }
            set
            {
                lock (this.SyncLock)
                {
                    // While active, the assignment is dropped without an exception, so the count
                    // and the timer array stay in step.
                    if (!this.IsActive)
                    {
                        if (value > 0)
                        {
                            this.m_numberOfTimers = value;
                            // Reset reallocates the array to the new size, which discards all
                            // times.
                            this.Reset();
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException("The number of timers must be greater than zero");
                        }
                    }
                }
            }
        }

        public bool IsActive
        {
            get
            {
                lock (this.SyncLock)
                {
                    return this.m_isActive;
                }
            }
            private set
            {
                lock (this.SyncLock)
                {
                    this.m_isActive = value;
                }
            }
        }

        public void Reset()
        {
            lock (this.SyncLock)
            {
                // The array is sized from NumberOfTimers, so the constructor's call to that setter
                // creates the first array.
                this.m_timers = new MultiTimer.TimerInfo[this.NumberOfTimers];
                this.IsActive = false;
            }
        }

        public void StartTimer(int index)
        {
            lock (this.SyncLock)
            {
                this.CheckIndex(index);
                this.IsActive = true;

                this.InternalStartTimer(index, DateTime.Now);
            }
        }

        public void StartAllTimers()
        {
            lock (this.SyncLock)
            {
                this.IsActive = true;

                var localNow = DateTime.Now;
                for (int i = 0; i < this.NumberOfTimers; i++)
                {
                    this.InternalStartTimer(i, localNow);
                }
            }
        }

        private void InternalStartTimer(int index, DateTime startTime)
        {
            if (!this.m_timers[index].IsActive)
            {
                this.m_timers[index].IsActive = true;
                this.m_timers[index].StartTime = startTime;
            }
        }

        public TimeSpan GetTime(int index)
        {
            lock (this.SyncLock)
            {
                this.CheckIndex(index);
                DateTime locatNow = DateTime.Now;
                // Reading never stops a timer or changes any state.
                return this.GetElapsedTime(index, locatNow);
            }
        }

        public TimeSpan[] GetAllTimes()
        {
            lock (this.SyncLock)
            {
                var numberOfTimers = this.NumberOfTimers;
                var localNow = DateTime.Now;
                var timeSpans = new TimeSpan[numberOfTimers];
                for (int i = 0; i < numberOfTimers; i++)
                {
                    timeSpans[i] = this.GetElapsedTime(i, localNow);
                }
                return timeSpans;
            }
        }

        private TimeSpan GetElapsedTime(int index, DateTime toTime)
        {
            if (this.m_timers[index].IsActive)
            {
                // A running timer adds the live span to its total. For example, 5 s accumulated
                // plus a start 2 s before toTime gives 7 s.
                return this.m_timers[index].AccumulatedTime + (toTime - this.m_timers[index].StartTime);
            }
            else
            {
                return this.m_timers[index].AccumulatedTime;
            }
        }

        public void StopTimer(int index)
        {
            lock (this.SyncLock)
            {
                this.CheckIndex(index);

                this.InternalStopTimer(index, DateTime.Now);
            }
        }

        public void StopAllTimers()
        {
            lock (this.SyncLock)
            {
                var localNow = DateTime.Now;
                for (int i = 0; i < this.NumberOfTimers; i++)
                {
                    this.InternalStopTimer(i, localNow);
                }
            }
        }

        private void InternalStopTimer(int index, DateTime atTime)
        {
            if (this.m_timers[index].IsActive)
            {
                // The running span is folded into AccumulatedTime before IsActive is cleared. In
                // the reverse order, GetElapsedTime would skip that span.
                this.m_timers[index].AccumulatedTime = this.GetElapsedTime(index, atTime);
                this.m_timers[index].IsActive = false;
            }
        }

        private void CheckIndex(int index)
        {
            int numberOfTimers = this.NumberOfTimers;
            // Valid indexes run from 0 to NumberOfTimers - 1. With 3 timers, index 3 throws
            // IndexOutOfRangeException.
            if ((index < 0) || (index > (numberOfTimers - 1)))
            {
                throw new IndexOutOfRangeException();
            }
        }
    }
}

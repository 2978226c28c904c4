using System;
using System.Timers;
using DALLETRA.Units.Times;

namespace DALLETRA.TransformFramework.Privileges {

    /// <summary>
    /// Only the period is serialized; the timer is rebuilt from it in InitialiseNonSerialisedState.
    /// </summary>
    [Serializable]
    public class Lifetime : AlertPrivilege, IDisposable {
        /// <summary>
        /// The timer that represents the lifetime value
        /// </summary>
        [NonSerialized]
        private Timer m_timeoutTimer;

        /// <summary>
        /// The duration before the lifetime expires
        /// </summary>
        private Time m_lifetimePeriod;

        /// <summary>
        /// Create a new lifetime privilege instance
        /// </summary>
        public Lifetime() {
        }

        /// <summary>
        /// Initialize the transient state
        /// </summary>
        protected override void InitialiseNonSerialisedState() {
            base.InitialiseNonSerialisedState();
            // Passing the restored period back through the setter recreates the timer, which then
            // runs the full period again; a null period leaves no timer.
            LifetimePeriod = m_lifetimePeriod;
        }
        
        /// <summary>
        /// Get/Set the lifetime duration
        /// If the lifetime duration is null, then expiration will not occur
        /// </summary>
        public Time LifetimePeriod {
            get { lock( SyncLock ) { return m_lifetimePeriod; } }
            set {
                lock( SyncLock ) {
                    // Ensure the lifetime duration is valid
                    if( value == null ) {
                        m_lifetimePeriod = null;
                        DisposeTimer();
                    } else if( value.Value <= 0 ) {
                        // The throw comes before any change, so the previous period and timer stay
                        // in place.
                        throw new ArgumentException("The lifetime value must be greater than zero");
                    } else {
                        // Cache the value
                        m_lifetimePeriod = value;
                        // Release any previous lifetime alert
                        DisposeTimer();
                        // Create the lifetime alert
                        m_timeoutTimer = new Timer() {
                            AutoReset = false,
                            Interval = m_lifetimePeriod.Convert<Millisecond>().Value
                        };
                        // Interval is in milliseconds, so a period of 1.5 seconds becomes 1500;
                        // the handler is attached before enabling so the single elapse is not
                        // missed.
                        m_timeoutTimer.Elapsed += m_sessionTimeoutTimer_Elapsed;
                        m_timeoutTimer.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Destroy the timer object
        /// </summary>
        private void DisposeTimer() {
            var timer = m_timeoutTimer;
            if( timer != null ) {
                // Unhooking drops the timer's reference back to this instance.
                timer.Elapsed -= m_sessionTimeoutTimer_Elapsed;
                timer.Dispose();
                m_timeoutTimer = null;
            }
        }

        /// <summary>
        /// On elapsed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_sessionTimeoutTimer_Elapsed( object sender, System.Timers.ElapsedEventArgs e ) {
            OnExpired(e);
            // The period stays set afterwards, so expiry fires once per assignment until
            // LifetimePeriod is set again.
            DisposeTimer(); // Once the timer elapses, we no longer require it, this also aids serialization
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        protected virtual void Dispose(Boolean disposing) {
            if( disposing ) {
                // Cleanup
                DisposeTimer();
            }
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

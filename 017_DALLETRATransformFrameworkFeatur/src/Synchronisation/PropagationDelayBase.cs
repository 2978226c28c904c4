/*
 * Holds each incoming item for a set number of milliseconds before letting the caller pass it on,
 * and lets every pending wait be cut short. InvokeDelay blocks the calling thread. It first
 * registers a fresh AbortableThreadDelay in a shared set and raises a busy count. It then waits
 * Delay ms unless already aborted, and finally unregisters and lowers the count. Abort snapshots
 * the set and aborts each pending wait so blocked callers resume. The set is not serialized and is
 * rebuilt both in Instantiate and after deserialization.
 */
using System;
using System.Collections.Generic;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    /// <summary>
    /// Base class for transforms that delay the propagation of data.
    /// </summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_Synchronisation")]
    [FeatureConnectorDescription("Delay", typeof(TextResources), "FCD_PropagationDelayBase_Delay")]
    public abstract class PropagationDelayBase : AbortableConnectorHost
    {
        [NonSerialized]
        private HashSet<AbortableThreadDelay> m_delayObjects;
        /// <summary>
        /// Number of calls currently inside InvokeDelay; Busy stays true while it is above zero.
        /// </summary>
        [NonSerialized]
        private int m_busyCount = 0;

        private int m_delay = 1000;

        protected PropagationDelayBase()
            : base()
        { }

        protected PropagationDelayBase(string name)
            : base(name)
        {
        }

        protected override void Instantiate()
        {
            base.Instantiate();

            this.CreateDelayObjectsCollection();
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            this.AddPlug<int>("Delay", this.SetDelay);
        }

        protected override void OnInstanceDeserialization(StreamingContext context)
        {
            base.OnInstanceDeserialization(context);
            // The set is not serialized, so without this InvokeDelay would lock on null after
            // deserialization.
            this.CreateDelayObjectsCollection();
        }

        private void CreateDelayObjectsCollection()
        {
            m_delayObjects = new HashSet<AbortableThreadDelay>();
        }

        /// <summary>
        /// Gets or sets the amount of time (in milliseconds) to pause for propagation of data.
        /// </summary>
        [LocalizedDescription(typeof(TextResources), "LD_PropagationDelayBase_Delay")]
        [DefaultValue(1000)]
        public int Delay
        {
            get { return m_delay; }
            // Non-positive values are ignored: setting 0 or -5 leaves the previous delay, 1000 by
            // default.
            set { if (value > 0) m_delay = value; }
        }

        protected virtual void SetDelay(int delay)
        {
            this.Delay = delay;
        }

        protected void InvokeDelay()
        {
            // One delay object per call, so overlapping callers each wait, and can be aborted,
            // independently.
            AbortableThreadDelay currentDelay = new AbortableThreadDelay();

            lock (m_delayObjects)
                m_delayObjects.Add(currentDelay);

            this.AddBusy();

            try
            {
                // If already aborted the wait is skipped and the method returns at once.
                if (!this.Aborted)
                    currentDelay.Delay(this.Delay);
            }
            finally
            {
                // Cleanup sits in finally so the object is unregistered and the busy count lowered
                // even when the wait throws.
                lock (m_delayObjects)
                    m_delayObjects.Remove(currentDelay);

                this.RemoveBusy();
            }
        }

        private void AddBusy()
        {
            lock (this.SyncLock)
            {
                m_busyCount++;
                this.Busy = true;
            }
        }

        private void RemoveBusy()
        {
            lock (this.SyncLock)
            {
                // With two overlapping calls the count goes 2, then 1 (Busy stays true), then 0
                // (Busy false).
                m_busyCount--;
                this.Busy = m_busyCount > 0;
            }
        }

        public override void Abort()
        {
            base.Abort();

            AbortableThreadDelay[] delays;

            // The set is copied under the lock so the aborts run outside it while finishing
            // callers remove themselves.
            lock (m_delayObjects)
                delays = m_delayObjects.ToArray();

            foreach (var delay in delays)
                delay.Abort();
        }
    }
}

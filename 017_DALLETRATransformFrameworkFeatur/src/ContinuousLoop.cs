using System;

using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features {
    /// <summary>
    /// Continuously triggers the Out socket when the Start plug is triggered, until the Stop plug is triggered.
    /// </summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_Iterators")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_ContinuousLoop", DescriptionKey = "Description_ContinuousLoop")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_ContinuousLoop_Out")]
    [FeatureConnectorDescription("Start", typeof(TextResources), "FCD_ContinuousLoop_Start")]
    [FeatureConnectorDescription("Stop", typeof(TextResources), "FCD_ContinuousLoop_Stop")]
    public class ContinuousLoop : AbortableConnectorHost {
        /// <summary>
        /// Not serialised; looked up again by name when needed.
        /// </summary>
        [NonSerialized]
        private ISocket m_outSocket;

        /// <summary>
        /// A fresh object marks each run; Stop nulls it and the loop compares references, so a
        /// stale loop cannot resume after a Stop followed by a new Start.
        /// </summary>
        [NonSerialized]
        private volatile object m_loopKey;

        /// <summary>
        /// Initialises new instance.
        /// </summary>
        public ContinuousLoop() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public ContinuousLoop(string name)
            : base(name) {
        }

        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            AddPlug("Start", Start);
            AddPlug("Stop", Stop);
        }

        protected override void AddDefaultSockets() {
            base.AddDefaultSockets();
            AddSocket("Out");
        }

        protected ISocket OutSocket {
            get {
                return m_outSocket ?? (m_outSocket = GetSocketByName("Out"));
            }
        }

        /// <summary>
        /// Starts looping.
        /// </summary>
        protected virtual void Start() {
            // Runs on the caller's thread and blocks it until Stop or abort, so Stop must arrive
            // from another thread or from within a triggered feature.
            object loopKey;

            ISocket out_;

            lock (SyncLock) {
                // A second Start while a loop is running returns at once instead of starting
                // another loop.
                if (m_loopKey != null) {
                    return;
                }

                loopKey = m_loopKey = new object();
            }

            out_ = OutSocket;
            // Checked before each trigger; the run ends once Stop clears the key or a new key
            // replaces it, or when Aborted is set.
            try {
                while (loopKey == m_loopKey && !Aborted) {
                    TriggerSocket(out_);
                }
            } finally {
                lock (SyncLock) {
                    if (m_loopKey == loopKey) {
                        m_loopKey = null;
                    }
                }
            }
        }

        /// <summary>
        /// Stops looping.
        /// </summary>
        protected virtual void Stop() {
            // Only clears the key; the running loop sees this on its next check and exits after
            // the current trigger.
            lock (SyncLock) {
                m_loopKey = null;
            }
        }
    }
}

/*
 * Blocks the thread that fires "In" until "Signal" fires or the optional timeout runs out. It then
 * fires "Out" if signalled or "TimedOut" otherwise. In and Signal share one lazily created
 * EventWaitHandle. As an AutoResetEvent, each Signal releases one waiter; as a ManualResetEvent,
 * it releases every waiter and stays signalled until Reset. Abort forces waiters free, and Reset
 * restores both the handle and the AutoReset setting.
 */
using System;
using System.ComponentModel;
using System.Threading;

using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    [FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Wait", DescriptionKey = "Description_Wait")]
    [FeatureCategory(typeof(TextResources), "Category_Synchronisation")]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_Wait_In")]
    [FeatureConnectorDescription("Signal", typeof(TextResources), "FCD_Wait_Signal")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_Wait_Out")]
    [FeatureConnectorDescription("TimedOut", typeof(TextResources), "FCD_Wait_TimedOut")]
    [Serializable]
    public class Wait
        : Transform, IDisposable
    {
        [NonSerialized]
        private ISocket m_outSocket;
        [NonSerialized]
        private ISocket m_timedOutSocket;

        /// <summary>
        /// Created on first use from AutoReset, which is read only at that moment. Later changes to
        /// AutoReset do not alter an existing handle.
        /// </summary>
        [NonSerialized]
        private volatile EventWaitHandle m_handle;
        private bool m_autoReset;
        private bool m_useTimeout;
        private int m_timeout;
        [NonSerialized]
        private bool? m_preAbortAutoReset;

        public Wait()
        { }

        public Wait(String name)
            : base(name)
        { }

        #region Overrides of FeatureBase

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug("In", In);
            AddPlug("Signal", Signal);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket("Out");
            AddSocket("TimedOut");
        }

        #endregion

        protected ISocket OutSocket
        {
            get
            {
                if (m_outSocket == null)
                {
                    // Get the out socket explicitly by name. This will avoid anyone else adding new sockets
                    // that will mock up as the out socket.
                    m_outSocket = GetSocketByName("Out");
                }
                return m_outSocket;
            }
        }

        protected ISocket TimedOutSocket
        {
            get
            {
                if (m_timedOutSocket == null)
                {
                    // Get the timed out socket explicitly by name. This will avoid anyone else adding new sockets
                    // that will mock up as the timed out socket.
                    m_timedOutSocket = GetSocketByName("TimedOut");
                }
                return m_timedOutSocket;
            }
        }

        protected virtual void In()
        {
            var handle = GetWaitHandle();
            // Timeout.Infinite is -1 and blocks without limit. With UseTimeout set and Timeout at
            // 0, WaitOne only tests the handle and returns at once, so In goes to TimedOut unless
            // a signal is already pending.
            var timeoutamount = UseTimeout ? Timeout : System.Threading.Timeout.Infinite; // If we use a timeout blocks for that time. Else block indefinetly
            bool signalled = handle.WaitOne(timeoutamount);
            if (signalled)
            {
                // After an abort, pass the signal on so an auto-reset handle releases every waiter.
                lock (SyncLock)
                {
                    // Each released waiter sets the handle again. After Abort, an auto-reset
                    // handle therefore frees waiters one after another until none are left,
                    // instead of only the first.
                    if (m_preAbortAutoReset.HasValue)
                    {
                        handle.Set();
                    }
                }
            }
            ISocket socket = signalled ? OutSocket : TimedOutSocket;
            TriggerSocket(socket);
        }

        protected virtual void Signal()
        {
            var handle = GetWaitHandle();
            // On a manual-reset handle the signal persists, so every later In passes straight
            // through until Reset.
            handle.Set();
        }

        private EventWaitHandle GetWaitHandle()
        {
            if (m_handle == null)
            {
                lock (SyncLock)
                {
                    if (m_handle == null)
                    {
                        m_handle = CreateWaitHandle(AutoReset);
                    }
                }
            }
            return m_handle;
        }

        private static EventWaitHandle CreateWaitHandle(bool autoReset)
        {
            if (autoReset)
            {
                return new AutoResetEvent(false);
            }
            return new ManualResetEvent(false);
        }

        #region Properties

        [LocalizedDescription(typeof(TextResources), "LD_Wait_AutoReset")]
        [DefaultValue(false)]
        [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
        public bool AutoReset
        {
            get { return m_autoReset; }
            set { m_autoReset = value; }
        }

        [LocalizedDescription(typeof(TextResources), "LD_Wait_UseTimeout")]
        [DefaultValue(false)]
        [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
        public bool UseTimeout
        {
            get { return m_useTimeout; }
            set { m_useTimeout = value; }
        }

        [LocalizedDescription(typeof(TextResources), "LD_Wait_Timeout")]
        [DefaultValue(0)]
        [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
        public int Timeout
        {
            get { return m_timeout; }
            set
            {
                // Negative values are rejected, so Infinite (-1) can only be reached by turning
                // UseTimeout off.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                m_timeout = value;
            }
        }

        #endregion

        #region Overrides of Transform

        public override void Reset()
        {
            base.Reset();

            // This will reset the AutoReset value to whatever what set pre-abort
            bool? preAbortAutoReset;
            lock (SyncLock)
            {
                preAbortAutoReset = m_preAbortAutoReset;
                // Restores AutoReset only if Abort recorded a value, then clears the record so In
                // stops passing the signal on.
                if (preAbortAutoReset.HasValue)
                {
                    AutoReset = preAbortAutoReset.Value;
                    m_preAbortAutoReset = null;
                }
            }

            EventWaitHandle handle = m_handle;
            if (handle != null)
            {
                // Returns the handle to non-signalled so a later In blocks again, for example
                // after Abort or after a manual-reset Signal.
                handle.Reset();
            }
        }

        public override void Abort()
        {
            base.Abort();

            // Ensure auto reset wont go to signalled state on single unblocked
            lock (SyncLock)
            {
                // Only the first Abort records the value; otherwise a second Abort before Reset
                // would store the forced false.
                if (!m_preAbortAutoReset.HasValue)
                {
                    m_preAbortAutoReset = AutoReset;
                    AutoReset = false;
                }
            }

            // Signal threads
            Signal();
        }

        #endregion

        public void Dispose()
        {
            // The using block disposes the handle if one was created and does nothing when the
            // field is still null.
            using (m_handle)
            {
            }
        }
    }
}

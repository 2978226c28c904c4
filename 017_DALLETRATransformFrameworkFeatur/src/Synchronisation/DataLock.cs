/*
 * Lets data through to Out only when no earlier delivery is still running; otherwise it sends the
 * data to Blocked instead of waiting. In tries the monitor without blocking and holds it for the
 * whole Out trigger, so a second thread arriving meanwhile goes straight to Blocked. Monitors are
 * re-entrant, so m_lockThread records the delivering thread. A nested call from that thread, such
 * as one looping back from Out, then passes the data to neither socket.
 */
using System;
using System.Threading;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    [Serializable]
    [FeatureCategory(typeof(TextResources),
        "Category_Synchronisation")]
    [Feature(ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_DataLock",
        DescriptionKey = "Description_DataLock")]
    [GenericParameter("T", typeof(TextResources), "GPD_DataLock_T")]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_DataLock_In")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_DataLock_Out")]
    [FeatureConnectorDescription("Blocked", typeof(TextResources), "FCD_DataLock_Blocked")]
    public sealed class DataLock<T> : ConnectorHost
    {
        #region Non-serialised state.
        /// <summary>
        /// Created in InitialiseNonSerialisedState because it is not serialised; In needs it to be
        /// non-null.
        /// </summary>
        [NonSerialized]
        private object m_lock;
        [NonSerialized]
        private ISocket m_outSocket;
        [NonSerialized]
        private ISocket m_blockedSocket;
        [NonSerialized]
        private Thread m_lockThread;
        #endregion

        public DataLock()
            : base()
        {
        }
        public DataLock(string name)
            : base(name)
        {
        }

        protected override void InitialiseNonSerialisedState()
        {
            base.InitialiseNonSerialisedState();

            m_lock = new object();
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug<T>("In", In);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            ISocket socket = AddSocket<T>("Out");
            // Out has multithreading turned off, while Blocked keeps its default setting.
            socket.UseMultithreading = false;
            AddSocket<T>("Blocked");
        }

        #region Properties

        private ISocket OutSocket
        {
            get
            {
                if (m_outSocket == null)
                {
                    m_outSocket = GetSocketByName("Out");
                }

                return m_outSocket;
            }
        }

        private ISocket BlockedSocket
        {
            get
            {
                if (m_blockedSocket == null)
                {
                    m_blockedSocket = GetSocketByName("Blocked");
                }

                return m_blockedSocket;
            }
        }
        #endregion

        private void In(T data)
        {
            // TryEnter returns at once instead of waiting, so a busy lock reroutes the data rather
            // than queueing it.
            if (Monitor.TryEnter(m_lock))
            {
                bool isOwner = false;
                try
                {
                    // The threads match only for a nested call on the thread already delivering.
                    // That call skips Out, and since it did enter the monitor, it skips Blocked
                    // too.
                    if (m_lockThread != Thread.CurrentThread)
                    {
                        m_lockThread = Thread.CurrentThread;
                        isOwner = true;

                        TriggerSocket<T>(OutSocket, data);
                    }
                }
                finally
                {
                    // Only the outermost call clears the owner, so a nested call leaves it set for
                    // the delivery still in progress.
                    if (isOwner)
                    {
                        m_lockThread = null;
                    }
                    Monitor.Exit(m_lock);
                }
            }
            else
            {
                TriggerSocket<T>(BlockedSocket, data);
            }
        }
    }
}

/*
 * Acts as a non-blocking gate: a pulse on In passes to Out only when no other thread is currently
 * inside. If another thread holds the gate, Blocked fires immediately instead of waiting. The
 * monitor is held for the whole TriggerSocket(OutSocket) call.
 */
using System;
using System.Threading;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    [FeatureAttribute(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_Lock",
        DescriptionKey = "Description_Lock")]
    [FeatureCategoryAttribute(typeof(TextResources), "Category_Synchronisation")]
    [FeatureConnectorDescriptionAttribute("In", typeof(TextResources), "FCD_Lock_In")]
    [FeatureConnectorDescriptionAttribute("Out", typeof(TextResources), "FCD_Lock_Out")]
    [FeatureConnectorDescriptionAttribute("Blocked", typeof(TextResources), "FCD_Lock_Blocked")]
    [Serializable]
    public sealed class Lock : ConnectorHost
    {
        #region Fields

        /// <summary>
        /// Monitor object; not serialised, so InitialiseNonSerialisedState creates it.
        /// </summary>
        [NonSerialized]
        private object m_lock;

        [NonSerialized]
        private ISocket m_outSocket;

        [NonSerialized]
        private ISocket m_blockedSocket;

        /// <summary>
        /// Thread currently passing a pulse to Out; it is used to detect that thread entering In
        /// again.
        /// </summary>
        [NonSerialized]
        private Thread m_lockThread;

        #endregion

        #region Constructors

        public Lock()
        {
        }

        public Lock(string name)
            : base(name)
        {
        }

        #endregion

        #region Connector Overrides

        protected override void InitialiseNonSerialisedState()
        {
            base.InitialiseNonSerialisedState();

            m_lock = new object();
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug("In", In);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            var outSocket = AddSocket("Out");
            // Out is set not to use multithreading.
            outSocket.UseMultithreading = false;

            AddSocket("Blocked");
        }

        #endregion

        #region Private Members

        private ISocket OutSocket
        {
            get
            {
                return m_outSocket ?? (m_outSocket = GetSocketByName("Out"));
            }
        }

        private ISocket BlockedSocket
        {
            get
            {
                return m_blockedSocket ?? (m_blockedSocket = GetSocketByName("Blocked"));
            }
        }

        /// <summary>
        /// Monitor locks can be re-entered by the same thread, so when Out leads back to In on the
        /// same thread, TryEnter succeeds. The m_lockThread check then stops a nested Out, and that
        /// call only releases its extra lock count.
        /// </summary>
        private void In()
        {
            if (Monitor.TryEnter(m_lock))
            {
                bool isOwner = false;
                try
                {
                    if (m_lockThread != Thread.CurrentThread)
                    {
                        isOwner = true;
                        m_lockThread = Thread.CurrentThread;
                        TriggerSocket(OutSocket);
                    }
                }
                finally
                {
                    // Only the outermost call clears the owner, so a nested call does not erase it
                    // while the outer Out is still running.
                    if (isOwner)
                        m_lockThread = null;
                    Monitor.Exit(m_lock);
                }
            }
            else
            {
                TriggerSocket(BlockedSocket);
            }
        }

        #endregion
    }
}

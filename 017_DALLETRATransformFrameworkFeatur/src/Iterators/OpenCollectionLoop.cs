/*
 * Base for loops that take a whole collection on the Set plug and turn it into an array through
 * GetItems. On Start, the loop sends each item on the Out socket and then signals Finished. A
 * fresh key object marks the running iteration: Start installs it, Stop clears it, and before each
 * item the loop checks that its own key is still current and the block is not aborted. While a key
 * is set, Set refuses to replace the items, so the array being walked is never swapped mid-loop.
 */
using System;
using DALLETRA.Common.Extensions;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Iterators
{
    [Serializable]
    [FeatureConnectorDescription("Set", typeof(TextResources), "FCD_OpenCollectionLoop_Set")]
    [FeatureConnectorDescription("Start", typeof(TextResources), "FCD_OpenCollectionLoop_Start")]
    [FeatureConnectorDescription("Finished", typeof(TextResources), "FCD_OpenCollectionLoop_Finished")]
    [FeatureCategory(typeof(TextResources), "Category_Iterators")]
    [FeatureCategory(typeof(TextResources), "Category_Collections")]
    [FeatureConnectorDescription("Stop", typeof(TextResources), "FCD_OpenCollectionLoop_Stop")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_OpenCollectionLoop_Out")]
    public abstract class OpenCollectionLoop<Tc, Ti> : AbortableConnectorHost
    {
        [NonSerialized]
        private ISocket m_outSocket;

        [NonSerialized]
        private ISocket m_finishedSocket;


        [NonSerialized]
        private Ti[] m_list;

        /// <summary>
        /// Identifies the running iteration and is null when idle. It is volatile so the loop sees
        /// a Stop from another thread at its next check without taking the lock.
        /// </summary>
        [NonSerialized]
        private volatile object m_loopKey;


        /// <summary>
        /// Converts the incoming collection into the array that Start walks. It is called under
        /// SyncLock from Set, and only when no iteration is running.
        /// </summary>
        protected abstract Ti[] GetItems(Tc collection);


        protected OpenCollectionLoop()
        {
        }

        protected OpenCollectionLoop(string name) : base(name)
        {
        }


        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug<Tc>("Set", Set);
            AddPlug("Start", Start);
            AddPlug("Stop", Stop);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<Ti>("Out");
            AddSocket("Finished");
        }
        
        
        protected ISocket OutSocket
        {
            get { return m_outSocket ?? (m_outSocket = GetSocketByName("Out")); }
        }

        protected ISocket FinishedSocket
        {
            get { return m_finishedSocket ?? (m_finishedSocket = GetSocketByName("Finished")); }
        }


        /// <summary>
        /// Returns the stored items, or an empty array when nothing or null was set. Start on an
        /// unset loop therefore sends no items and fires Finished straight away.
        /// </summary>
        protected Ti[] List
        {
            get {
                lock (SyncLock)
                {
                    if (null == m_list)
                        m_list = CreateEmptyList();
                    return m_list;
                }
            }
        }

        private Ti[] CreateEmptyList()
        {
            return new Ti[0];
        }



        /// <summary>
        /// The in-progress decision is made under the lock, but the error is raised after the lock
        /// is released, so Throw never runs while SyncLock is held.
        /// </summary>
        protected virtual void Set(Tc collection)
        {
            bool iterationInProgress = false;

            lock (SyncLock)
            {
                if (null == m_loopKey)
                    m_list = null == collection ? null : GetItems(collection);
                else
                    iterationInProgress = true;
            }

            if (iterationInProgress)
                Throw(Resources.TextResources.ErrMsg_IterationInProgress, true);
        }

        protected virtual void Start()
        {
            object localLoopKey;
            ISocket outSocket;
            Ti[] list;
            bool uninterrupted = true;

            lock (SyncLock)
            {
                // A Start that arrives while a loop runs, including one from a receiver of Out,
                // returns without effect.
                if (null != m_loopKey)
                    return;

                // Each Start gets a new key object. A loop that was stopped and then replaced by a
                // newer Start sees the mismatch and exits instead of running alongside the new
                // one.
                localLoopKey = m_loopKey = new object();
            }

            outSocket = OutSocket;
            list = List;
            try
            {
                foreach (Ti item in list)
                {
                    // Checked before each item. For example, with items x, y and z, a Stop while y
                    // is being sent means z is skipped and Finished does not fire.
                    if (localLoopKey != m_loopKey || Aborted)
                    {
                        uninterrupted = false;
                        break;
                    }
                    TriggerSocket(outSocket, item);
                }
            }
            finally
            {
                // Cleared before Finished fires so a block wired to Finished can start the loop
                // again, and also when a trigger throws, so the loop is not left busy.
                lock (SyncLock)
                {
                    // Only this loop's own key is cleared, so an old loop finishing late cannot
                    // clear the key of a newer Start.
                    if (localLoopKey == m_loopKey)
                        m_loopKey = null;
                }
            }
            if (uninterrupted)
                TriggerSocket(FinishedSocket);
        }

        private void ResetLoopKey()
        {
            lock (SyncLock)
            {
                m_loopKey = null;
            }
        }

        protected virtual void Stop()
        {
            ResetLoopKey();
        }
    }
}

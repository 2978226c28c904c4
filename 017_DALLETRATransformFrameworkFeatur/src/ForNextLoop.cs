/*
 * Runs a counted loop that emits each index from From toward To, moving by Step, on the Index
 * socket, then fires Finished. From, To and Step can be set as properties or through plugs. A loop
 * already in progress keeps the values it read when it started. Start refuses to run twice at
 * once: a guard flag is checked and set under SyncLock. Stop sets a flag that the running loop
 * checks before each index, and abort is checked at the same point.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using System.ComponentModel;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features
{
    [FeatureAttribute(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_ForNextLoop",
        DescriptionKey = "Description_ForNextLoop")]
    [FeatureCategoryAttribute(typeof(TextResources), "Category_Iterators")]
    [FeatureConnectorDescriptionAttribute("From", typeof(TextResources), "FCD_ForNextLoop_From")]
    [FeatureConnectorDescriptionAttribute("To", typeof(TextResources), "FCD_ForNextLoop_To")]
    [FeatureConnectorDescriptionAttribute("Step", typeof(TextResources), "FCD_ForNextLoop_Step")]
    [FeatureConnectorDescriptionAttribute("Start", typeof(TextResources), "FCD_ForNextLoop_Start")]
    [FeatureConnectorDescriptionAttribute("Stop", typeof(TextResources), "FCD_ForNextLoop_Stop")]
    [FeatureConnectorDescriptionAttribute("Index", typeof(TextResources), "FCD_ForNextLoop_Index")]
    [FeatureConnectorDescriptionAttribute("Finished", typeof(TextResources), "FCD_ForNextLoop_Finished")]
    [Serializable]
    public class ForNextLoop : AbortableConnectorHost
    {
        #region Fields

        /// <summary>
        /// Cached Index socket, resolved lazily and not serialised.
        /// </summary>
        [NonSerialized]
        private ISocket m_indexSocket;

        [NonSerialized]
        private ISocket m_finishedSocket;

        /// <summary>
        /// Loop bounds and step are serialised; Instantiate gives them their defaults of 1, 100 and
        /// 1.
        /// </summary>
        private int m_from;
        private int m_to;
        private int m_step;

        /// <summary>
        /// True while Start is running; read and written only under SyncLock.
        /// </summary>
        [NonSerialized]
        private bool m_looping;

        /// <summary>
        /// Set by Stop and cleared at the start of each run.
        /// </summary>
        [NonSerialized]
        private bool m_stop;
        #endregion

        #region Constructors

        public ForNextLoop()
        {
        }

        public ForNextLoop(string name) : base(name)
        {
        }
        #endregion

        #region Overrides

        protected override void Instantiate()
        {
            base.Instantiate();

            From = 1;
            To = 100;
            Step = 1;
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug<int>("From", SetFrom);
            AddPlug<int>("To", SetTo);
            AddPlug<int>("Step", SetStep);
            AddPlug("Start", Start);
            AddPlug("Stop", Stop);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<int>("Index");
            AddSocket("Finished");
        }

        protected ISocket IndexSocket
        {
            get
            {
                return m_indexSocket ?? (m_indexSocket = GetSocketByName("Index"));
            }
        }

        protected ISocket FinishedSocket
        {
            get
            {
                return m_finishedSocket ?? (m_finishedSocket = GetSocketByName("Finished"));
            }
        }

        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        [LocalizedDescription(typeof(TextResources),"LD_ForNextLoop_From")]
        [DefaultValue(1)]
        public int From
        {
            get
            {
                return m_from;
            }
            set
            {
                m_from = value;
            }
        }

        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        [DefaultValue(100)]
        [LocalizedDescription(typeof(TextResources),"LD_ForNextLoop_To")]
        public int To
        {
            get
            {
                return m_to;
            }
            set
            {
                m_to = value;
            }
        }

        [LocalizedDescription(typeof(TextResources), "LD_ForNextLoop_Step")]
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]      
        [DefaultValue(1)]
        public int Step
        {
            get
            {
                return m_step;
            }
            set
            {
                m_step = value;
            }
        }

        #endregion

        #region Plugs

        protected virtual void SetFrom(int value)
        {
            From = value;
        }

        protected virtual void SetTo(int value)
        {
            To = value;
        }

        protected virtual void SetStep(int value)
        {
            Step = value;
        }

        /// <summary>
        /// A Start that arrives while a loop is running returns at once and does not fire Finished.
        /// </summary>
        protected virtual void Start()
        {
            lock (SyncLock)
            {
                if (m_looping)
                {
                    return;
                }
                m_looping = true;
            }

            // Cleared after the looping flag is claimed, so a Stop sent before this run does not
            // cancel it.
            m_stop = false;

            try
            {
                // Calculate the loop-invariants early
                var from = From;
                var to = To;
                var step = Step;
                var indexSocket = IndexSocket;

                // The predicate depends only on the step, so it is created once.
                // A negative step uses >=, a positive or zero step uses <=.
                var predicate = CreatePredicate(to, step);

                // Examples: from 1, to 10, step 3 emits 1, 4, 7, 10; from 10, to 1, step -4 emits
                // 10, 6, 2. With step 0 and from <= to, i never changes, so the loop continues
                // until Stop or abort.
                for (var i = from; predicate(i); i += step)
                {
                    if (m_stop || Aborted)
                    {
                        break;
                    }

                    TriggerSocket(indexSocket, i);
                }
            }
            finally
            {
                lock (SyncLock)
                {
                    m_looping = false;
                }
            }

            // Fires after a normal end, a Stop or an abort alike, but not when an exception
            // escaped the loop.
            TriggerSocket(FinishedSocket);
        }

        private static Predicate<int> CreatePredicate(int to, int step)
        {
            // The to value is captured by the returned lambda.
            return step >= 0 ? (Predicate<int>)(i => i <= to) : (i => i >= to);
        }

        protected virtual void Stop()
        {
            m_stop = true;
        }

        #endregion
    }
}

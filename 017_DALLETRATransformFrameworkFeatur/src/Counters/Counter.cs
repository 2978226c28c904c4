using System;
using System.ComponentModel;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Counters
{
    /// <summary>
    /// Increments an internal counter up to a specified value.
    /// </summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Counter",
        DescriptionKey = "Description_Counter")]
    [FeatureConnectorDescription("Max", typeof(TextResources), "FCD_Counter_Max")]
    [FeatureConnectorDescription("Increment", typeof(TextResources), "FCD_Counter_Increment")]
    [FeatureConnectorDescription("Count", typeof(TextResources), "FCD_Counter_Count")]
    [FeatureConnectorDescription("MaxReached", typeof(TextResources), "FCD_Counter_MaxReached")]
    [FeatureCategory(typeof(TextResources), "Category_Counters")]
    public class Counter : Transform
    {
        /// <summary>
        /// The maximum value of the counter.
        /// </summary>
        private Int32 m_maxValue = Int32.MaxValue;
        /// <summary>
        /// The <see cref="ISocket"/> instance to output the count through.
        /// </summary>
        [NonSerialized]
        private ISocket m_countSocket;
        /// <summary>
        /// The <see cref="ISocket"/> instance to trigger when the count
        /// reaches the specified maximum.
        /// </summary>
        [NonSerialized]
        private ISocket m_maxReachedSocket;
        /// <summary>
        /// Indicates the counter.
        /// </summary>
        [NonSerialized]
        private Int32 m_count;

        /// <summary>
        /// Initialises a new unnamed instance of the <see cref="Counter"/> class.
        /// </summary>
        public Counter() { }

        /// <summary>
        /// Initialises a new instance of the <see cref="Counter"/> class.
        /// </summary>
        /// <param name="name">
        /// A <see cref="String"/> representing the new instance's name.
        /// </param>
        public Counter(String name) : base(name) { }

        /// <summary>
        /// <para>
        /// Adds plugs to the <see cref="Transform"/>.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise <see cref="AddDefaultPlugs"/>.
        /// </para>
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug<Int32>("Max", SetMax);
            AddPlug("Increment", Increment);
        }

        /// <summary>
        /// <para>
        /// Initialises the <see cref="Transform"/>'s default sockets.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise <see cref="M:AddDefaultSockets"/>.
        /// </para>
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<Int32>("Count");
            AddSocket("MaxReached");
        }

        /// <summary>
        /// Gets the backing field for the <see cref="ISocket"/> instance
        /// used to trigger the Count <see cref="Socket{T}"/> if one has been
        /// created, or initialises the field if it is null and returns it
        /// </summary>
        protected ISocket CountSocket
        {
            get { return m_countSocket ?? (m_countSocket = GetSocketByName("Count")); }
        }

        /// <summary>
        /// Gets the backing field for the <see cref="ISocket"/> instance
        /// used to trigger the MaxReached <see cref="Socket{T}"/> if one has been
        /// created, or initialises the field if it is null and returns it
        /// </summary>
        protected ISocket MaxReachedSocket
        {
            get { return m_maxReachedSocket ?? (m_maxReachedSocket = GetSocketByName("MaxReached")); }
        }

        /// <summary>
        /// Gets or sets the maximum value
        /// </summary>
        /// <remarks>
        /// Although it will serialize, the data contained within the feature may not be available after
        /// the transform is reloaded.
        /// </remarks>
        [LocalizedCategory(typeof(TextResources), "Category_Values")]
        [LocalizedDescription(typeof(TextResources), "LD_Counter_MaxValue")]
        [DefaultValue(Int32.MaxValue)]
        public Int32 MaxValue
        {
            get { return m_maxValue; }
            set
            {
                // Zero and negative maxima are rejected, so every counter allows at least one
                // increment.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("The maximum value must be greater than zero.");
                }
                m_maxValue = value;
            }
        }

        /// <summary>
        /// Gets the current count of the counter instance.
        /// </summary>
        [Browsable(false)]
        public Int32 Count
        {
            get { return m_count; }
        }

        /// <summary>
        /// Increments the count up to the maximum count, outputs it through
        /// the Count <see cref="Socket{T}"/> and if the maximum is reached triggers
        /// the MaxReached socket.
        /// </summary>
        protected virtual void Increment()
        {
            Int32 outValue;
            Boolean atMaximum;

            // The count is read, compared and written under one lock so two concurrent increments
            // can never both pass the limit or produce the same number.
            lock (SyncLock)
            {
                Int32 outCounter = m_count;
                Int32 maxCount = m_maxValue;

                // Once the maximum has been reached, further increments are ignored silently and
                // nothing is output until Reset.
                if (outCounter < maxCount)
                {
                    m_count = ++outCounter;
                    outValue = outCounter;
                    // MaxReached fires exactly once, on the increment that lands on the maximum;
                    // with a maximum of 3 the outputs are 1, 2, 3 and then MaxReached.
                    atMaximum = (outCounter == maxCount);
                }
                else
                {
                    return;
                }
            }

            // Sockets are triggered after the lock is released so downstream handlers cannot
            // deadlock by calling back into this counter.
            TriggerSocket<Int32>(CountSocket, outValue);

            if (atMaximum)
            {
                TriggerSocket(MaxReachedSocket);
            }
        }

        /// <summary>
        /// Redefines the maximum value of the counter to the specified amount.
        /// </summary>
        /// <param name="max">
        /// <para type="description">An <see cref="Int32"/> representing the new maximum.</para>
        /// </param>
        protected virtual void SetMax(Int32 max)
        {
            // An invalid maximum arriving through the plug throws here rather than being clamped.
            MaxValue = max;
        }

        /// <summary>
        /// <para>
        /// Reset is used to reset a <see cref="Transform"/>'s internal state on
        /// demand, at which point the <see cref="Transform"/> should be returned
        /// to the state it was in when newly created, but not initialised.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise <see cref="M:Reset"/>.
        /// </para>
        /// </summary>
        public override void Reset()
        {
            // m_count is not serialized, so a reloaded counter also starts from zero; only the
            // maximum survives.
            base.Reset();

            lock (SyncLock)
            {
                // Reset counters
                m_count = 0;
            }
        }
    }
}

/*
 * Produces a square wave: each timer tick flips a boolean and sends it on the Output socket, and
 * Period sets the length of a full on-off cycle. Because each tick is half a cycle, Period maps to
 * twice the base timer interval. The first tick sends true, because the flag starts out false.
 */
using System;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Timers
{
    [FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Oscillator", DescriptionKey = "Description_Oscillator")]
    [FeatureConnectorDescriptionAttribute("Output", typeof(TextResources), "FCD_Oscillator_Output")]
    [FeatureConnectorDescriptionAttribute("Period", typeof(TextResources), "FCD_Oscillator_Period")]
    [Serializable]
    public class Oscillator : TimerBase
    {
        [NonSerialized]
        private bool m_outputValue;

        #region Constructors

        public Oscillator()
        {
        }

        public Oscillator(string name)
            : base(name)
        {
        }
        #endregion

        /// <summary>
        /// 500 ms per tick gives the default Period of 1000.
        /// </summary>
        protected override double GetDefaultInterval()
        {
            return 500.0;
        }

        protected override string GetIntervalPlugName()
        {
            return "Period";
        }

        protected override ISocket GetOutputSocket()
        {
            return FactoryProvider.GetConnectorFactory().CreateSocket<bool>("Output");
        }

        protected override void SetInterval(double interval)
        {
            Period = interval;
        }

        protected override void TriggerOutputSocket()
        {
            TriggerSocket(OutputSocket, ToggleOutputValue());
        }

        /// <summary>
        /// The flip and the read happen together under SyncLock, so two ticks running at the same
        /// time never send the same value.
        /// </summary>
        private bool ToggleOutputValue()
        {
            lock (SyncLock)
            {
                m_outputValue = !m_outputValue;
                return m_outputValue;
            }
        }

        [LocalizedDescription(typeof(TextResources),"LD_Oscillator_Period")]
        [DefaultValue(1000)]
        public double Period
        {
            get
            {
                return Interval * 2.0;
            }
            // Example: a Period of 300 sets the Interval to 150, so the output is true for 150 ms
            // and then false for 150 ms.
            set
            {
                Interval = value / 2.0;
            }
        }
    }
}

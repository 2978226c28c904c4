using System;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.LogicGates
{
    /// <summary>
    /// Inverts the incoming Boolean value before outputting it.
    /// </summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_Inverter", DescriptionKey = "Description_Inverter")]
    [FeatureConnectorDescription("A", typeof(TextResources), "FCD_Inverter_A")]
    [FeatureConnectorDescription("Y", typeof(TextResources), "FCD_Inverter_Y")]
    [FeatureCategory(typeof(TextResources), "Category_LogicGates")]
    public class Inverter : Transform
    {
        /// <summary>
        /// The <see cref="ISocket"/> instance to output the Y through.
        /// </summary>
        [NonSerialized]
        private ISocket m_ySocket;

        /// <summary>
        /// Indicates whether a value has been set to the instance and contains the value when not null
        /// </summary>
        private Boolean? m_inputA;

        /// <summary>
        /// Initialises a new unnamed instance of the <see cref="Inverter"/> class.
        /// </summary>
        public Inverter() { }

        /// <summary>
        /// Initialises a new instance of the <see cref="Inverter"/> class.
        /// </summary>
        /// <param name="name">
        /// A <see cref="String"/> representing the new instance's name.
        /// </param>
        public Inverter(String name) : base(name) { }

        /// <summary>
        /// <para>
        /// Instantiate is called prior to running <see cref="Transform.Initialise" />.
        /// </para>
        /// </summary>
        protected override void Instantiate()
        {
            base.Instantiate();
            // Resetting during instantiation clears any restored input so the first value after
            // startup always produces an output.
            Reset();
        }

        /// <summary>
        /// <para>Initialises the <see cref="Transform" />'s default sockets.</para>
        /// <para>
        /// An asynchronous event in <see cref="Transform" /> will raise
        /// <see cref="M:AddDefaultSockets" />.
        /// </para>
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<Boolean>("Y");
        }

        /// <summary>
        /// Adds plugs to the <see cref="Transform"/>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise <see cref="AddDefaultPlugs"/>.
        /// </para>
        /// </remarks>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug<Boolean>("A", SetA);    
        }

        /// <summary>
        /// Gets the backing field for the <see cref="ISocket"/> instance
        /// used to trigger the Y <see cref="Socket{T}"/> socket if one has been
        /// created, or initialise the field if it is null and returns it.
        /// </summary>
        protected ISocket YSocket
        {
            get { return m_ySocket ?? (m_ySocket = GetSocketByName("Y")); }
        }

        /// <summary>
        /// Inverts the incoming Boolean value before outputting it.
        /// </summary>
        /// <param name="data">
        /// <para type="description">
        /// The value to be inverted.
        /// </para>
        /// </param>
        protected virtual void SetA (Boolean data)
        {
            var triggerY = false;

            lock (SyncLock)
            {
                // Only trigger Y Output on first run and when A changes
                if (m_inputA != data)
                {
                    m_inputA = data;
                    triggerY = true;
                }
            }

            if (triggerY) 
            {
                // Invert value before sending
                TriggerSocket(YSocket, !data); 
            }           
        }

        /// <summary>
        /// <para>
        /// Reset is used to reset a <see cref="Transform"/>'s internal state on
        /// demand, at which point the <see cref="Transform"/> should be return
        /// to the state it was in when newly created but not initialised.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise <see cref="M:Reset"/>.
        /// </para>
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // This assignment is not locked, unlike SetA, so a concurrent SetA may race with a
            // reset.
            m_inputA = null;
        }
    }
}

/*
 * Forwards each input value on the Changed socket only when it differs from the last value
 * forwarded, remembering that value between calls. AddDefaultPlugs wires the Input plug to Input,
 * which compares the new value with m_lastInput and, on a difference, calls Update to store the
 * value and then trigger the socket. Reset forgets the stored value, so the next non-null input is
 * forwarded again.
 */
using System;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Conditionals
{
    /// <summary>
    /// Transmits the input data over the Changed socket if the data differs from the previous input.
    /// </summary>
    [Serializable]
    [Feature(TemplateNameKey = "Template_ChangeIndicator", DescriptionKey = "Description_ChangeIndicator", ResourceType = typeof(TextResources), UserFacing = true)]
    [FeatureCategory(typeof(TextResources), "Category_Conditionals")]
    [GenericParameter("T", typeof(TextResources), "GPD_ChangeIndicator_T")]
    [FeatureConnectorDescription("Input", typeof(TextResources), "FCD_ChangeIndicator_Input")]
    [FeatureConnectorDescription("Changed", typeof(TextResources), "FCD_ChangeIndicator_Changed")]
    public class ChangeIndicator<T> : Transform
    {
        [NonSerialized]
        private ISocket m_changedSocket;

        /// <summary>
        /// Starts as default(T) and is not serialized; for T = int it starts at 0, so a first input
        /// of 0 is equal to it and is not forwarded.
        /// </summary>
        [NonSerialized]
        private T m_lastInput;

        /// <summary>
        /// Constructs a new instance of the ChangeIndicator class.
        /// </summary>
        public ChangeIndicator()
            : base()
        { }

        /// <summary>
        /// Constructs a new instance of the ChangeIndicator class, using the specified instance name.
        /// </summary>
        /// <param name="name">The instance name</param>
        public ChangeIndicator(string name)
            : base(name)
        {
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            this.AddSocket<T>("Changed");
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            this.AddPlug<T>("Input", this.Input);
        }

        protected ISocket ChangedSocket
        {
            get
            {
                // Looked up lazily and cached; the field is not serialized, so after
                // deserialization the socket is looked up again.
                if (m_changedSocket == null)
                    m_changedSocket = this.GetSocketByName("Changed");

                return m_changedSocket;
            }
        }

        protected virtual void Input(T data)
        {
            var lastInput = m_lastInput;

            // With no stored value, only a non-null input counts as a change, so null after null
            // emits nothing.
            if (lastInput == null)
            {
                if (data != null)
                    this.Update(data);
            }
            else
            {
                // Uses T's own Equals on the stored value, so the meaning of "changed" is whatever
                // equality T defines.
                if (!lastInput.Equals(data))
                    this.Update(data);
            }
        }

        private void Update(T data)
        {
            // The value is stored before the socket fires, so the comparison uses the new value
            // even if triggering throws.
            m_lastInput = data;
            this.TriggerSocket(this.ChangedSocket, data);
        }

        public override void Reset()
        {
            base.Reset();
            m_lastInput = default(T);
        }
    }
}

/*
 * Writes each value received on the Write or WriteLine plug to the console, WriteLine adding a
 * line terminator. It then signals the Finished socket so downstream features run after the
 * output.
 */
using System;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_Output",
        DescriptionKey = "Description_Output")]
    [FeatureConnectorDescription("Write", typeof (TextResources), "FCD_Output_Write")]
    [FeatureConnectorDescription("WriteLine", typeof (TextResources), "FCD_Output_WriteLine")]
    [FeatureConnectorDescription("Finished", typeof (TextResources), "FCD_Output_Finished")]
    public class Output : ConnectorHost
    {
        #region Non-serialised state.
        [NonSerialized]
        private ISocket m_finishedSocket;
        #endregion

        public Output()
            : base()
        {
        }
        public Output(string name)
            : base(name)
        {
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug<object>("Write", Write);
            AddPlug<object>("WriteLine", WriteLine);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket("Finished");
        }

        #region Properties

        protected ISocket FinishedSocket
        {
            get
            {
                // Looked up on first use and cached; the field is not serialised, so it is found
                // again after deserialisation.
                if (m_finishedSocket == null)
                {
                    m_finishedSocket = GetSocketByName("Finished");
                }

                return m_finishedSocket;
            }
        }
        #endregion

        protected virtual void Write(object value)
        {
            // Console.Write uses the value's ToString; a null value writes nothing, yet Finished
            // still fires.
            Console.Write(value);
            TriggerSocket(FinishedSocket);
        }
        protected virtual void WriteLine(object value)
        {
            // For a null value only the line terminator is written.
            Console.WriteLine(value);
            TriggerSocket(FinishedSocket);
        }
    }
}

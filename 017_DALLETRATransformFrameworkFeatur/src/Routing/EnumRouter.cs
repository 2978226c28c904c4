/*
 * Routes a signal to one of several sockets, one per value of enum T. The Set plug picks a value,
 * and each In signal fires the socket named after that value. The sockets and the value-to-name
 * map are built together in AddDefaultSockets, so Set relies on that map existing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Routing
{
    [Serializable]
    [FeatureCategory(typeof(TextResources),
        "Category_Routing")]
    [Feature(ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_EnumRouter",
        DescriptionKey = "Description_EnumRouter")]
    [GenericParameter("T", typeof(TextResources), "GPD_EnumRouter_T")]
    [EnumConstraint("T")]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_EnumRouter_In")]
    [FeatureConnectorDescription("Set", typeof(TextResources), "FCD_EnumRouter_Set")]
    public class EnumRouter<T> : ConnectorHost
    {
        static EnumRouter()
        {
            // Checked once per closed type when it is first used, so a non-enum T fails before any
            // instance is made.
            if (!typeof(T).IsEnum)
            {
                throw new InvalidOperationException("The generic type parameter T must be an enum type.");
            }
        }

        #region Non-serialised state.
        /// <summary>
        /// Not serialised, so after deserialisation no socket is selected until Set is called
        /// again.
        /// </summary>
        [NonSerialized]
        private string m_enumName;
        private Dictionary<T, string> m_enumNames = new Dictionary<T, string>();
        #endregion

        public EnumRouter()
            : base()
        {
        }
        public EnumRouter(string name)
            : base(name)
        {
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug<T>("Set", SetEnum);
            AddPlug("In", In);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            // Distinct collapses enum members that share a value, and Enum.GetName returns one
            // name for that value, so each value gets exactly one socket.
            var values = Enum.GetValues(typeof(T)).Cast<T>().Distinct();
            foreach (var value in values)
            {
                string name = Enum.GetName(typeof(T), value);
                m_enumNames[value] = name;
                AddSocket(name);
            }
        }

        protected string EnumName
        {
            get
            {
                return m_enumName;
            }
            private set
            {
                m_enumName = value;
            }
        }

        protected virtual void SetEnum(T value)
        {
            // A value that is not a defined member of T has no entry, and the dictionary lookup
            // throws KeyNotFoundException.
            m_enumName = m_enumNames[value];
        }
        protected virtual void In()
        {
            // Read once into a local, so a concurrent Set cannot change the name between the check
            // and the trigger. Before any Set the name is null and In does nothing.
            string name = m_enumName;

            if (!String.IsNullOrEmpty(name))
            {
                TriggerSocket(name);
            }
        }
    }
}

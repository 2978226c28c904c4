/*
 * Compares the latest A and B values when the Compare plug fires, and signals one of three
 * sockets: A<B, A=B or A>B. The A and B plugs both feed SetData and are told apart by the index 1
 * or 2 given when they are registered. Values can therefore arrive in any order, and each one
 * stays until it is replaced. The comparison uses the default comparer for T, and the three
 * sockets are looked up by name once and then cached.
 */
using System;
using System.Collections.Generic;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Conditionals
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_Comparer", DescriptionKey = "Description_Comparer")]
    [FeatureConnectorDescription("A", typeof(TextResources), "FCD_Comparer_A")]
    [FeatureConnectorDescription("B", typeof(TextResources), "FCD_Comparer_B")]
    [FeatureConnectorDescription("A<B", typeof(TextResources), "FCD_Comparer_A_LT_B")]
    [FeatureConnectorDescription("A=B", typeof(TextResources), "FCD_Comparer_A_EQ_B")]
    [FeatureConnectorDescription("A>B", typeof(TextResources), "FCD_Comparer_A_GT_B")]
    [FeatureConnectorDescription("Compare", typeof(TextResources), "FCD_Comparer_Compare")]
    [GenericParameter("T", typeof(TextResources), "GPD_Comparer_T")]
    [FeatureCategory(typeof(TextResources), "Category_Conditionals")]
    public class Comparer<T> : ConnectorHost where T : IComparable<T>
    {
        /// <summary>
        /// Socket caches are not serialized. After deserialization they are null, and the getters
        /// below look the sockets up by name again.
        /// </summary>
        [NonSerialized] private ISocket m_aLessThanBSocket;
        [NonSerialized] private ISocket m_aEqualsBSocket;
        [NonSerialized] private ISocket m_aGreaterThanBSocket;
        /// <summary>
        /// Latest values received on A and B. They are not serialized, so before any input or after
        /// deserialization they hold default(T), and Compare uses that value as it is.
        /// </summary>
        [NonSerialized] private T m_aData;
        [NonSerialized] private T m_bData;

        public Comparer()
        {
        }

        public Comparer(string name) : base(name) { }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket("A<B");
            AddSocket("A=B");
            AddSocket("A>B");
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            // The trailing number is the index passed to SetData and says which operand the value
            // belongs to.
            AddPlug<T>("A", SetData, 1);
            AddPlug<T>("B", SetData, 2);
            AddPlug("Compare", Compare);
        }

        protected ISocket ALessThanBSocket
        {
            get { return m_aLessThanBSocket ?? (m_aLessThanBSocket = GetSocketByName("A<B")); }
        }

        protected ISocket AEqualsBSocket
        {
            get { return m_aEqualsBSocket ?? (m_aEqualsBSocket = GetSocketByName("A=B")); }
        }

        protected ISocket AGreaterThanBSocket
        {
            get { return m_aGreaterThanBSocket ?? (m_aGreaterThanBSocket = GetSocketByName("A>B")); }
        }

        protected virtual void SetData(T data, int index)
        {
            // Indices other than 1 and 2 are ignored.
            if (index == 1)
            {
                m_aData = data;
            }
            else if (index == 2)
            {
                m_bData = data;
            }
        }

        protected virtual void Compare()
        {
            var comparison = Compare(m_aData, m_bData);
            // Only the sign matters. A=3 and B=5 give a negative result and fire A<B, and any
            // positive result fires A>B.
            if (comparison < 0)
            {
                TriggerSocket(ALessThanBSocket);
            }
            else if (comparison == 0)
            {
                TriggerSocket(AEqualsBSocket);
            }
            else
            {
                TriggerSocket(AGreaterThanBSocket);
            }
        }

        protected virtual int Compare(T data1, T data2)
        {
            // The name is fully qualified because this class's own name hides the framework
            // Comparer<T>. For reference types the default comparer orders null before any
            // non-null value.
            return System.Collections.Generic.Comparer<T>.Default.Compare(data1, data2);
        }
    }
}

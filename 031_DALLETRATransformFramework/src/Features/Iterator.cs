/*
 * Abstract transform that hands out a sequence one item per request. A signal on the GetNext plug
 * calls the abstract GetNext(out T). That method either triggers the typed NextItem socket with
 * the item or, when it returns false, triggers EndOfSet. Subclasses supply only the item source;
 * the connector wiring is added in AddDefaultSockets and AddDefaultPlugs.
 */
using System;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Privileges;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features
{
    [Serializable]
    [FeatureConnectorDescription("GetNext", typeof(TextResources), "FCD_Iterator_GetNext")]
    [FeatureConnectorDescription("NextItem", typeof(TextResources), "FCD_Iterator_NextItem")]
    [FeatureConnectorDescription("EndOfSet", typeof(TextResources), "FCD_Iterator_EndOfSet")]
    [GenericParameter("T", typeof(TextResources), "GPD_Iterator_T")]
    [FeatureCategory(typeof(TextResources), "Category_Collections")]
    public abstract class Iterator<T> : Transform
    {
        /// <summary>
        /// The socket caches are not serialized. After deserialization they start null and are
        /// looked up again by name on first use.
        /// </summary>
        [NonSerialized]
        private ISocket m_nextItemSocket;
        [NonSerialized]
        private ISocket m_endOfSetSocket;

        protected Iterator()
            : base()
        {
        }

        protected Iterator(String name)
            : base(name)
        {
        }

        /// <summary>
        /// Implementations return true with data set while items remain. They return false once the
        /// set is exhausted, and data is then ignored.
        /// </summary>
        protected abstract Boolean GetNext(out T data);

        /// <summary>
        /// These socket names must match the strings used by the cached lookups below, or those
        /// lookups will not find them.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<T>("NextItem");
            AddSocket("EndOfSet");
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug("GetNext", GetNext);
        }

        protected ISocket NextItemSocket
        {
            get
            {
                // The lookup runs only while the cache is null, so a failed lookup is retried on
                // the next access.
                if (m_nextItemSocket == null)
                    m_nextItemSocket = GetSocketByName("NextItem");
                return m_nextItemSocket;
            }
        }

        protected virtual void SignalNextItem(T data)
        {
            TriggerSocket(NextItemSocket, data);
        }

        protected ISocket EndOfSetSocket
        {
            get
            {
                if (m_endOfSetSocket == null)
                    m_endOfSetSocket = GetSocketByName("EndOfSet");
                return m_endOfSetSocket;
            }
        }

        protected virtual void SignalEndOfSet()
        {
            TriggerSocket(EndOfSetSocket);
        }

        /// <summary>
        /// Each call yields exactly one outcome. For example, a source holding two items produces
        /// NextItem, NextItem, then EndOfSet on the third request.
        /// </summary>
        protected virtual void GetNext()
        {
            T data;
            if (GetNext(out data))
                SignalNextItem(data);
            else
                SignalEndOfSet();
        }
    }
}

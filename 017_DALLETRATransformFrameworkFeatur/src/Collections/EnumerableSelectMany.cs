/*
 * Flattens an incoming sequence. Each item is passed to the configured function, the sequences it
 * returns are joined in input order, and the flat result goes out on the Out socket. The base
 * class supplies the function, and PerformEnumerableOperation is its override point. This class
 * adds the Out socket and fills it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Collections
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_EnumerableSelectMany",
        DescriptionKey = "Description_EnumerableSelectMany")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_EnumerableSelectMany_Out")]
    public class EnumerableSelectMany<TIn, TOut> : EnumerableFunctionFeatureGroupBase<TIn, IEnumerable<TOut>>
    {
        /// <summary>
        /// Caches the Out socket. The field is not serialized, so after deserialization it is null
        /// and OutSocket looks the socket up again by name.
        /// </summary>
        [NonSerialized]
        private ISocket m_outSocket;

        public EnumerableSelectMany()
        {
        }

        public EnumerableSelectMany(string name) : base(name)
        {
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<IEnumerable<TOut>>("Out");
        }


        protected ISocket OutSocket {
            get {
                if (null == m_outSocket)
                    m_outSocket = GetSocketByName("Out");

                return m_outSocket;
            }
        }


        protected override void PerformEnumerableOperation(IEnumerable<TIn> list)
        {
            // ToArray runs the function for every item now, before the socket fires, so receivers
            // get a fixed result rather than a deferred query. For example, items 1 and 2 that map
            // to [a, b] and [c] give [a, b, c].
            IEnumerable<TOut> enumerable = list.SelectMany(i => InvokeFunction(i)).ToArray().AsEnumerable();
            TriggerSocket(OutSocket, enumerable);
        }
    }
}

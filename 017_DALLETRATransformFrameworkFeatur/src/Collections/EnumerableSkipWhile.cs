using System;
using System.Linq;
using System.Collections.Generic;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Collections
{
    /// <summary>
    /// This is a Filter which bypasses elements in a sequence as long as the function returns true and then returns the remaining elements.
    /// </summary>
    [Serializable]
	[Feature(
		ResourceType = typeof(TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_EnumerableSkipWhile",
		DescriptionKey = "Description_EnumerableSkipWhile")
	]
	[FeatureConnectorDescription("Out", typeof(TextResources), "FCD_EnumerableSkipWhile_Out")]
	public class EnumerableSkipWhile<TIn> : EnumerableFunctionFeatureGroupBase<TIn, bool>
    {
        # region Members (Private)

        /// <summary>
        /// The socket from which the result of the function is sent.
        /// </summary>
        [NonSerialized]
        private ISocket m_outSocket;

        #endregion


        #region Ctors
         public EnumerableSkipWhile()
         {
         }

        public EnumerableSkipWhile(string name)
            : base(name)
        {

        }

        #endregion


        #region Overrides
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            // Must match the "Out" name used by OutSocket and the connector description.
            AddSocket<IEnumerable<TIn>>("Out");
        }


        #endregion


        #region Properties (Private)
        /// <summary>
        /// Gets the Out socket.
        /// </summary>
        /// <value>The "Out" socket.</value>
        protected ISocket OutSocket
        {
            get
            {
                // Lazy lookup and cache, because the field is null after deserialization.
                return m_outSocket ?? (m_outSocket = GetSocketByName("Out"));
            }
        }


        #endregion


        #region Behaviour
        protected override void PerformEnumerableOperation(IEnumerable<TIn> list)
        {
            // ToArray forces evaluation here, so the function runs now, once per inspected item,
            // rather than each time a downstream step enumerates the result.
            IEnumerable<TIn> result = list.SkipWhile(i => InvokeFunction(i)).ToArray().AsEnumerable();
            TriggerSocket(this.OutSocket, result);
        }

        #endregion
    }
}

namespace DALLETRA.TransformFramework.Features.Collections
{
    using System;
    using System.Collections.Generic;
    using Attributes;
    using Common.Attributes;
    using Resources;
    using Server;

    /// <summary>
    /// Tests to find out if all items in an enumerable data source pass a condition.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("False", typeof(TextResources),
        "FCD_EnumerableAll_False")]
    [FeatureConnectorDescription("Result", typeof(TextResources),
        "FCD_EnumerableAll_Result")]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_EnumerableAll",
        DescriptionKey = "Description_EnumerableAll"
        )]
    [FeatureConnectorDescription("True", typeof(TextResources),
        "FCD_EnumerableAll_True")]
    public class EnumerableAll<TIn> :
        EnumerableFunctionFeatureGroupBase<TIn, bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableAll&lt;TIn&gt;"/> class.
        /// </summary>
        public EnumerableAll()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableAll&lt;TIn&gt;"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public EnumerableAll(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Adds sockets to this feature.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<IEnumerable<TIn>>("True");
            AddSocket<IEnumerable<TIn>>("False");
            AddSocket<bool>("Result");
        }

        /// <summary>
        /// The "True" socket.
        /// </summary>
        protected ISocket TrueSocket
        {
            get
            {
                if (m_trueSocket == null)
                {
                    m_trueSocket = GetSocketByName("True");
                }
                return m_trueSocket;
            }
        }
        [NonSerialized]
        private ISocket m_trueSocket;

        /// <summary>
        /// The "False" socket.
        /// </summary>
        protected ISocket FalseSocket
        {
            get
            {
                if (m_falseSocket == null)
                {
                    m_falseSocket = GetSocketByName("False");
                }
                return m_falseSocket;
            }
        }
        [NonSerialized]
        private ISocket m_falseSocket;

        /// <summary>
        /// The "Result" socket.
        /// </summary>
        protected ISocket ResultSocket
        {
            get
            {
                if (m_resultSocket == null)
                {
                    m_resultSocket = GetSocketByName("Result");
                }
                return m_resultSocket;
            }
        }
        [NonSerialized]
        private ISocket m_resultSocket;

        /// <summary>
        /// Performs the enumerable operation using the given data and the function defined in the base class.
        /// </summary>
        /// <param name="list">The enumerable data to perform the operation on.</param>
        protected override void PerformEnumerableOperation(IEnumerable<TIn> list)
        {
            // Starts as true so an empty sequence counts as all passing and goes to "True".
            bool result = true;
            foreach (TIn item in list)
            {
                result = InvokeFunction(item);
                if (!result)
                {
                    // Stops at the first failure, so the condition is not run on later items.
                    break;
                }
            }

            ISocket socket = result ? TrueSocket : FalseSocket;
            // The whole input is forwarded, not just the passing items; if the source is lazy it
            // is enumerated again downstream.
            TriggerSocket(socket, list);
            // "Result" fires after "True" or "False", so handlers on those run before the bool
            // arrives.
            TriggerSocket(ResultSocket, result);
        }
    }
}

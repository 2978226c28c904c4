/*
 * Exception used by the transform framework that also exposes itself as an IError. Besides a
 * message and an inner exception, it can carry the hierarchical name of the component that raised
 * it. That name is taken either from a component or given directly as a string array. TypeName,
 * Description and ToString are all derived from the base exception state.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework
{
    [Serializable]
    public class TransformException: Exception, IError
    {
        /// <summary>
        /// Path segments of the source component's hierarchical name; this stays null unless a
        /// source is supplied.
        /// </summary>
        private string[] m_sourceName;

        public TransformException()
        { }

        public TransformException(string message) : base (message)
        {}

        public TransformException(string message, Exception innerException): base(message, innerException)
        {}

        public TransformException(string message, IHierarchicalComponent sourceInstance): base (message)
        {
            SetSource(sourceInstance);
        }

        public TransformException(string message, Exception innerException, IHierarchicalComponent sourceInstance): base(message, innerException)
        {
            SetSource(sourceInstance);
        }

        public TransformException(string message, Exception innerException, string[] sourceName) : base(message, innerException)
        {
            // The caller's array reference is stored as is, so later changes to that array show
            // through SourceName.
            SourceName = sourceName;
        }

        // This constructor is needed for serialization.
        protected TransformException(SerializationInfo info, StreamingContext context) : base(info, context) 
        { }

        private void SetSource(IHierarchicalComponent sourceInstance)
        {
            // A null component is allowed and leaves SourceName null instead of throwing.
            if (sourceInstance != null)
            {
                IHierarchicalName sourceName = sourceInstance.GetHierarchicalName();
                SourceName = sourceName.ToArray();
            }
        }

        #region IError Members

        /// <summary>
        /// Name of type that generates the exception
        /// </summary>
        public string TypeName
        {
            get
            {
                MethodBase site = TargetSite;
                // TargetSite is null until the exception has been thrown, so a freshly constructed
                // instance reports no type name.
                return site != null ? site.DeclaringType.FullName : null;
            }
        }

        /// <summary>
        /// Fully qualified name of the object that generates the exception.
        /// </summary>
        public string[] SourceName
        {
            get { return m_sourceName; }
            set
            {
                m_sourceName = value;
            }
        }

        public string Description
        {
            get { return Message; }
        }

        #endregion

        public override string ToString()
        {
            // Returns only the message, so the stack trace and inner exception details that
            // Exception.ToString normally includes are left out.
            return Message;
        }
    }
}

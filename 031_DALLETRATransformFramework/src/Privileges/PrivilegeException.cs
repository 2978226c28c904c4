using System;
using System.Runtime.Serialization;

namespace DALLETRA.TransformFramework.Privileges
{
    /// <summary>
    /// Thrown when a privilege needed to carry out a request is refused.
    /// </summary>
    [Serializable]
    public class PrivilegeException : Exception
    {
        public PrivilegeException()
        {
        }

        public PrivilegeException(string message) : base(message)
        {
        }

        public PrivilegeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        // This constructor is needed for serialization.
        protected PrivilegeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

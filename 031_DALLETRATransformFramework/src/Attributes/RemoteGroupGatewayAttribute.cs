using System;

namespace DALLETRA.TransformFramework.Attributes
{
    /// <summary>
    /// Marks a class as a gateway for a remote feature group.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class RemoteGroupGatewayAttribute : Attribute
    {
        /// <summary>
        /// Defines a new <see cref="RemoteGroupGatewayAttribute"/>.
        /// </summary>
        public RemoteGroupGatewayAttribute()
        {
        }
    }
}

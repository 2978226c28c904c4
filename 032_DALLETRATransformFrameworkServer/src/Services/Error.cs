/*
 * A serializable data-contract error record holding a type name, a hierarchical source name and a
 * description, and it implements IError. Every member is marked required, so a message missing one
 * fails to deserialize.
 */
using System;
using System.Runtime.Serialization;

namespace DALLETRA.TransformFramework.Server.Services
{
    [Serializable]
    [DataContract(Namespace = "http://schemas.vendor.example/transforms/2009/01")]
    public struct Error : IError
    {
        [DataMember(IsRequired = true)]
        public string TypeName { get; set; }

        [DataMember(IsRequired = true)]
        public string[] SourceName { get; set; }

        [DataMember(IsRequired = true)]
        public string Description { get; set; }
    }
}

/*
 * Defines the data-contract records the interrupt service returns when a caller inspects or edits
 * a blocked thread's data. ThreadData describes one value with its category, names, type, flags
 * and text forms, and SetDataResult reports the outcome of a write. Every data member is required.
 */
using System;
using System.Runtime.Serialization;

namespace DALLETRA.TransformFramework.Server.Services
{
    #region SetDataResult

    [Serializable]
    [DataContract(Namespace = "http://schemas.vendor.example/transforms/2009/01")]
    public struct SetDataResult
    {
        [DataMember(IsRequired = true)]
        public bool Succeeded { get; set; }

        [DataMember(IsRequired = true)]
        public string UpdatedValue { get; set; }

        [DataMember(IsRequired = true)]
        public string UpdatedFormattedValue { get; set; }
    }



    /// <summary>
    /// Sealed. Because every member is required, a message missing any field fails to deserialize
    /// instead of taking a default.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://schemas.vendor.example/transforms/2009/01")]
    public sealed class ThreadData
    {
        [DataMember(IsRequired = true)]
        public DataMemberCategory Category { get; set; }

        [DataMember(IsRequired = true)]
        public string Name { get; set; }

        [DataMember(IsRequired = true)]
        public string Key { get; set; }

        [DataMember(IsRequired = true)]
        public string TypeName { get; set; }

        [DataMember(IsRequired = true)]
        public bool IsReadOnly { get; set; }

        [DataMember(IsRequired = true)]
        public bool HasDataMembers { get; set; }

        [DataMember(IsRequired = true)]
        public string Value { get; set; }

        [DataMember(IsRequired = true)]
        public string FormattedValue { get; set; }

        /// <summary>
        /// IsNullable says whether null is allowed for this member, and IsNull says whether its
        /// current value is null.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool IsNullable { get; set; }

        [DataMember(IsRequired = true)]
        public bool IsNull { get; set; }
    }

    /// <summary>
    /// Only the four EnumMember values belong to the contract. The aliases below share their
    /// numbers, so for example Stateful travels as EnumeratedItem.
    /// </summary>
    [DataContract(Namespace = "http://schemas.vendor.example/transforms/2009/01")]
    public enum DataMemberCategory
    {
        [EnumMember]
        RootValue,

        [EnumMember]
        Property,

        [EnumMember]
        EnumeratedItem,

        [EnumMember]
        AttachedProperty,

        // Names the callers use for the values above.
        Root = RootValue,
        Stateless = RootValue,
        Dynamic = Property,
        EnumeratedMember = EnumeratedItem,
        Stateful = EnumeratedItem
    }
    #endregion
}

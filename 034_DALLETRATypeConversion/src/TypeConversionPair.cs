/*
 * Immutable key naming a source and a target type, used by ConverterFactory's converter cache;
 * equality compares both types, and the hash is computed once and stored.
 */
using System;

using DALLETRA.Extensions;
using System.Runtime.Serialization;

namespace DALLETRA.TypeConversion
{
    [Serializable]
    public class TypeConversionPair
    {
        /// <summary>
        /// OptionalField lets data serialized without this field still load; the field then stays 0
        /// and OnDeserialized rebuilds it.
        /// </summary>
        [OptionalField]
        private int m_hashCode;

        public TypeConversionPair(Type fromType, Type toType)
        {
            if (fromType == null)
            {
                throw new ArgumentNullException("fromType");
            }

            if (toType == null)
            {
                throw new ArgumentNullException("toType");
            }

            FromType = fromType;
            ToType = toType;
            // Computed only after both properties are set, because the hash reads them.
            CreateHashCode();
        }

        public Type FromType { get; private set; }
        public Type ToType { get; private set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (m_hashCode == 0)
            {
                CreateHashCode();
            }
        }

        private void CreateHashCode()
        {
            m_hashCode = HashCodeHelper.GetHashCode(FromType, ToType);
        }

        public override int GetHashCode()
        {
            return m_hashCode;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TypeConversionPair tcp = obj as TypeConversionPair;
            return tcp != null && Equals(tcp);
        }

        /// <summary>
        /// Pairs are equal only when both FromType and ToType match, so int to string and string to
        /// int are distinct keys.
        /// </summary>
        public bool Equals(TypeConversionPair tcp)
        {
            return tcp != null &&
                FromType.Equals(tcp.FromType) &&
                ToType.Equals(tcp.ToType);
        }
    }
}

using System;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    /// <summary>
    /// Represents a collection of <see cref="Type"/> instances.
    /// </summary>
    [Serializable]
    public sealed class TypeCollection
    {
        private Int32 m_max;
        private Type m_defaultType;
        private Type[] m_types;

        /// <summary>
        /// Initialises a new instance of the <see cref="TypeCollection"/>
        /// class.
        /// </summary>
        /// <param name="max">
        /// <para type="description">
        /// An <see cref="Int32"/> representing the maximum amount of
        /// <see cref="Type"/> instances this instance can contain.
        /// </para>
        /// </param>
        /// <param name="defaultType">
        /// A <see cref="Type"/> which contains the default <see cref="Type"/> value
        /// for this instance.
        /// </param>
        internal TypeCollection(Int32 max, Type defaultType)
        {
            // A collection must be able to hold at least one type.
            if (max < 1)
            {
                throw new ArgumentOutOfRangeException();
            }

            ArgumentValidator.CheckForNullReference(defaultType, "defaultType");
            m_max = max;
            m_defaultType = defaultType;
        }

        /// <summary>
        /// Gets the maximum amount of <see cref="Type"/> instances this instance
        /// can contain.
        /// </summary>
        public Int32 Max
        {
            get { return m_max; }
        }

        /// <summary>
        /// Gets the default <see cref="Type"/>.
        /// </summary>
        public Type DefaultType
        {
            get { return m_defaultType; }
        }

        /// <summary>
        /// Gets or sets the array of <see cref="Type"/> instances previously set.
        /// </summary>
        /// <remarks>
        /// <para>Setting this value to null will result in this being set to
        /// <see cref="Type.EmptyTypes"/>.</para>
        /// </remarks>
        public Type[] Types
        {
            // Readers never see null; an unset or null-assigned list reads as an empty array.
            get { return m_types ?? Type.EmptyTypes; }
            set
            {
                var max = Max;
                if (value != null)
                {
                    // Completely remove all null entries
                    value = value.Where(t => t != null).ToArray();
                    if (value.Length > max)
                    {
                        throw new ArgumentException(String.Format("The supplied array must number no more than {0} element(s).", max));
                    }
                }
                m_types = value;
            }
        }

        /// <summary>
        /// Returns a new <see cref="TypeCollection"/> instance with the same values. 
        /// </summary>
        /// <returns>
        /// A new <see cref="TypeCollection"/> instance.
        /// </returns>
        public TypeCollection Clone()
        {
            // Types is copied so the clone and the original never share one array.
            return new TypeCollection(Max, DefaultType)
            {
                Types = Types.ToArray()
            };
        }
    }
}

using System;
using System.Linq;
using System.Runtime.Serialization;
using DALLETRA.Common.Extensions;

namespace DALLETRA.Common
{
    /// <summary>
    /// Behaviours as a key/value store for arbitrary data and can contain property name-sensitive value retrieval. 
    /// It is useful for passing arbitrary data between different components or in storing linked data in serialisation scenarios.
    /// </summary>
    [Serializable]
    public sealed class DataMule : ICloneable
    {
        /// <summary>
        /// Only holds a value between serialising and serialised, or from deserialisation until
        /// restore; at other times it stays null so the mule does not keep a second reference to
        /// its properties.
        /// </summary>
        private AttachedProperty[] m_properties;

        /// <summary>
        /// Creates a data mule.
        /// </summary>
        /// <remarks>
        /// Instances of this class can be serialised (both with the BinaryFormatter and the NetDataContractSerialiser) and attached properties will be serialised/deserialised along with their token values and contents.
        /// </remarks>
        public DataMule()
        {            
        }        

        /// <summary>
        /// Sets a strongly-typed value under a given name.
        /// </summary>
        /// <remarks>
        /// The provided value is retained by the data mule, so subsequent changes in contents of collection and reference types will also impact the data mule.
        /// </remarks>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="name">The name of the attached property token.</param>
        /// <param name="value">The value itself.</param>
        public void SetValue<T>(string name, T value)
        {
            AttachedProperties.SetValue(this, name, value);
        }

        /// <summary>
        /// Determines if a value exists for the given strongly-typed name.
        /// </summary>
        /// <typeparam name="T">The type of value being tested.</typeparam>
        /// <param name="name">The attached property token name.</param>
        /// <returns>True if a value exists for the name and type's corresponding attached property, otherwise false.</returns>
        /// <remarks>
        /// It is possible for a null value to have been set, so use this method to check for existence before querying.
        /// </remarks>
        public bool HasValue<T>(string name)
        {
            return AttachedProperties.HasValue<T>(this, name);
        }

        /// <summary>
        /// Gets a strongly-typed value assigned to a given name.
        /// </summary>
        /// <typeparam name="T">The typed expected.</typeparam>
        /// <param name="name">The attached property token name.</param>
        /// <returns>The value, or null if there isn't a value assigned to the token.</returns>
        /// <remarks>
        /// The value type refers to the generic T type used to access the property token, since a name token is forwards-exchangeable with new types.
        /// 
        /// A prior value always readable for a given key until it is replaced or cleared.
        /// </remarks>
        /// <exception cref="System.InvalidCastException">Thrown if the value does not match the original type.</exception>
        public T GetValue<T>(string name)
        {
            return AttachedProperties.GetValue<T>(this, name);
        }

        /// <summary>
        /// Tries to get a strongly-typed value assigned to a name.
        /// </summary>
        /// <typeparam name="T">The typed expected.</typeparam>
        /// <param name="name">The attached property token name.</param>
        /// <param name="value">The strongly-typed value (set if true is returned, otherwise not set).</param>
        /// <returns>true if the value was set to the <paramref name="value"/> parameter and name was known about; false if there is no value attached for the given name</returns>        
        public bool TryGetValue<T>(string name, out T value)
        {
            return AttachedProperties.TryGetValue(this, name, out value);
        }

        /// <summary>
        /// Clears a value under a given name.
        /// </summary>
        /// <typeparam name="T">The expected type.</typeparam>
        /// <param name="name">The attached property token name.</param>
        /// <exception cref="System.InvalidCastException">Thrown when the value associated with name does not match the expected type.</exception>
        public void ClearValue<T>(string name)
        {
            AttachedProperties.ClearValue<T>(this, name);
        }

        /// <summary>
        /// Prepares for serialisation by backing serialisable property values up so the serialiser can include them.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Only properties flagged serialisable are backed up; any others are silently dropped
            // from the serialised form.
            var serialisable = (from p in AttachedProperties.GetProperties(this)
                                     where p.IsSerializable
                                     select p)
                                     .ToArray();

            // With no serialisable properties the field stays null, so nothing extra is written
            // and Restore returns early on the other side.
            if (serialisable.Any())
            {
                m_properties = serialisable;
            }
        }

        /// <summary>
        /// Releases the extra reference used for serialisation.
        /// </summary>
        [OnSerialized]
        private void OnSerialized(StreamingContext context)
        {
            // Clearing after serialisation keeps the backup from pinning property values in
            // memory.
            m_properties = null;
        }

        /// <summary>
        /// Restores serialisable values.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // The serialiser has filled the field by now, so the values are put back as attached
            // properties before the field is released.
            Restore(this, m_properties);
            m_properties = null;
        }

        /// <summary>
        /// Restores the serialisable values backed up by <see cref="OnSerializing"/> back onto the given data mule.
        /// </summary>
        /// <param name="dm">The target data mule.</param>
        /// <param name="properties">The backed up properties that were flagged as serialisable.</param>
        private static void Restore(DataMule dm, AttachedProperty[] properties)
        {
            // A null array means nothing was backed up, which is the normal case when no
            // serialisable property was set.
            if (properties == null)
            {
                return;
            }

            foreach (var property in properties)
            {
                property.RestoreValue(dm);
            }
        }

        /// <summary>
        /// Gets a copy of this <see cref="DataMule"/> by restoring all of its attached properties onto a new instance.
        /// </summary>
        /// <returns>A clone of the data mule.</returns>
        public DataMule Clone()
        {            
            // Unlike serialisation, cloning copies every property, serialisable or not, and
            // property values are restored by reference.
            var properties = AttachedProperties.GetProperties(this);

            var clone = new DataMule();            
            Restore(clone, properties);
            return clone;
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}

using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DALLETRA.Extensions;

namespace DALLETRA.Common
{
    /// <summary>
    /// Base class for property-listing converters.
    /// </summary>
    public abstract class PropertyListingConverter : TypeConverter
    {
        /// <summary>
        /// Gets the type arguments for the given instance.
        /// </summary>
        /// <param name="obj">The instance being edited.</param>
        /// <returns>Type arguments, or an empty array.</returns>
        protected abstract Type[] GetTypeArguments(object obj);
        
        /// <inheritdoc />
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // Standard values are offered only when there is an instance to reflect on.
            return context != null && context.Instance != null;
        }

        /// <inheritdoc />
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {                                    
            var instance = IdentifyInstance(context);
            if (instance != null)
            {
                var typeArguments = GetTypeArguments(instance);
                // Any result other than exactly two type arguments, a source type then a property
                // type, gives an empty list.
                if (typeArguments.Length == 2)
                {
                    Type type = typeArguments[0];
                    Type propertyType = typeArguments[1];                    

                    return new StandardValuesCollection(GetPropertyNames(type, propertyType, IncludeReadableProperties, IncludeWriteableProperties));
                }
            }
            
            // A null source gives an empty collection rather than a failure.
            return new StandardValuesCollection(null);
        }

        /// <summary>
        /// Gets or sets a flag indicating if readable properties should be considered during filtering.
        /// </summary>
        public bool? IncludeReadableProperties { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if writeable properties should be considered during filtering.
        /// </summary>
        public bool? IncludeWriteableProperties { get; set; }

        /// <summary>
        /// Identifies the instance from the context.
        /// </summary>
        /// <param name="context">The type descriptor context.</param>
        /// <returns>A suitable instance on which to perform reflection.</returns>
        private static object IdentifyInstance(ITypeDescriptorContext context)
        {
            // For multi-selection the instance is a collection, so the first non-null element
            // stands in for reflection; an empty collection yields null.
            var result = context.Instance;
            
            var enumerable = result as IEnumerable;
            if (enumerable != null)
            {
                result = enumerable.OfType<object>().FirstOrDefault();                
            }

            return result;
        }

        /// <summary>
        /// Gets available property names from reflection for the given type.
        /// </summary>
        /// <param name="t">The type from which to extract properties.</param>
        /// <param name="u">The bounded property type to look for.</param>
        /// <param name="canRead">True if a property must be readable to be considered, false if it must not be readable, or null to ignore.</param>
        /// <param name="canWrite">True if a property must be writeable to be considered, false if it must not be writeable, or null to ignore.</param>
        /// <returns>Available property names for the given type.</returns>
        private static string[] GetPropertyNames(Type t, Type u, bool? canRead, bool? canWrite)
        {
            return GetInfos(t, u, canRead ,canWrite)
                .Select(pi => pi.Name)
                .ToArray();
        }

        /// <summary>
        /// Gets property information filtered via reflection for the given type.
        /// </summary>
        /// <param name="t">The type from which to extract properties.</param>
        /// <param name="u">The bounded property type to look for.</param>
        /// <param name="canRead">True if a property must be readable to be considered, false if it must not be readable, or null to ignore.</param>
        /// <param name="canWrite">True if a property must be writeable to be considered, false if it must not be writeable, or null to ignore.</param>
        /// <returns>Property information for the given type.</returns>
        private static System.Collections.Generic.IEnumerable<PropertyInfo> GetInfos(Type t, Type u, bool? canRead, bool? canWrite)
        {
            // The filter uses IsAssignableFrom, so a property whose type derives from or
            // implements u also matches; names are sorted for a stable list.
            var properties = t
                .GetPublicInstanceProperties()
                .Where(pi => u.IsAssignableFrom(pi.PropertyType))
                .OrderBy(pi => pi.Name);

            var filter = GetFilter(canRead, canWrite);
            if (filter != null)
            {
                return properties.Where(filter);
            }

            return properties;
        }

        /// <summary>
        /// Gets a reflection-property filter based on desired read/write availability.
        /// </summary>
        /// <param name="canRead">True if a property must be readable to be considered, false if it must not be readable, or null to ignore.</param>
        /// <param name="canWrite">True if a property must be writeable to be considered, false if it must not be writeable, or null to ignore.</param>
        /// <returns>A filter or null if no read/write filtering is going on.</returns>
        private static Func<PropertyInfo, bool> GetFilter(bool? canRead, bool? canWrite)
        {
            // Each null flag means that side is not filtered; false requires the property to lack
            // that accessor rather than ignoring it.
            if (!canRead.HasValue && !canWrite.HasValue)
            {
                return null;
            }

            if (!canRead.HasValue)
            {
                return pi => pi.CanWrite == canWrite.Value;
            }

            if (!canWrite.HasValue)
            {
                return pi => pi.CanRead == canRead.Value;
            }

            return pi => pi.CanRead == canRead.Value && pi.CanWrite == canWrite.Value;
        }

        /// <summary>
        /// By default only readable properties of type assignable to U match, and null is returned
        /// when the name is not found.
        /// </summary>
        public static PropertyInfo GetPropertyInfo<T,U>(string propertyName, bool? canRead = true, bool? canWrite = default(bool?))
        {            
            return GetInfos(typeof(T), typeof(U), canRead, canWrite)
                .FirstOrDefault(pi => pi.Name == propertyName);            
        }
    }
}

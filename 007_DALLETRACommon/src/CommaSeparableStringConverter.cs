/*
 * Converts arbitrary values into a CommaSeparableString and converts a CommaSeparableString into
 * many destination shapes: object, generic and non-generic enumerables, collection and list types
 * with a default-constructible implementation, one-dimensional arrays, or any type whose own
 * converter accepts a string. GetCanConvertResult sorts a destination type into one category by
 * checking them in a fixed order. CanConvertTo and ConvertTo both use that result, so a type is
 * handled by the first category it matches. Elements are converted through ConverterFactory. The
 * generic helpers are found by name and closed over the element type by reflection, so renaming
 * CreateGenericICollection or AddItems breaks those calls.
 */
using DALLETRA.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;
using DALLETRA.TypeConversion;

namespace DALLETRA.Common
{
    [Serializable]
    public class CommaSeparableStringConverter : StringConverter
    {
        /// <summary>
        /// Any source is accepted because ConvertFrom falls back to the value's ToString.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return GetCanConvertResult(context, destinationType) != CanConvertResult.NotConvertible;
        }

        /// <summary>
        /// The order of checks decides the category. For example, List&lt;int&gt; is not an
        /// interface, so the first generic check fails. If implementations exist, its interfaces
        /// include ICollection&lt;int&gt;, and that gives ImplementsCompatibleGenericICollection,
        /// provided ConverterFactory can convert string to int.
        /// </summary>
        private CanConvertResult GetCanConvertResult(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(object))
            {
                return CanConvertResult.IsObject;
            }
            // Open generic types and bare type parameters cannot be instantiated.
            if (destinationType.IsGenericParameter || destinationType.IsGenericTypeDefinition)
            {
                return CanConvertResult.NotConvertible;
            }
            // Matches only the closed interfaces ICollection<T> and IEnumerable<T> themselves,
            // whose element type is string or convertible from string.
            if (IsCompatibleGenericICollection(destinationType) || IsCompatibleGenericIEnumerable(destinationType))
            {
                return CanConvertResult.IsCompatibleGenericIEnumerable;
            }
            var iListType = typeof(IList);
            if (destinationType == iListType || destinationType == typeof(ICollection) || destinationType == typeof(IEnumerable))
            {
                return CanConvertResult.IsIEnumerable;
            }
            // Any compatible ICollection<T> among the interfaces wins over IList, whatever order
            // GetInterfaces lists them in.
            if (destinationType.IsInterface || InstantiableTypesExist(destinationType))
            {
                var interfaces = destinationType.GetInterfaces();
                var isIListCompatible = false;
                foreach (var type in interfaces)
                {
                    if (IsCompatibleGenericICollection(type))
                    {
                        return CanConvertResult.ImplementsCompatibleGenericICollection;
                    }
                    if (type == iListType)
                    {
                        isIListCompatible = true;
                    }
                }
                if (isIListCompatible)
                {
                    return CanConvertResult.ImplementsIList;
                }
            }
            if (IsSingleDimensionCompatibleArray(destinationType))
            {
                return CanConvertResult.IsCompatibleArray;
            }
            // This is the last resort before the base converter: the whole text is handed to the
            // destination type's own converter.
            var typeConverter = TypeDescriptor.GetConverter(destinationType);
            if (typeConverter.CanConvertFrom(typeof(string)))
            {
                return CanConvertResult.IsConvertibleFromString;
            }
            if (base.CanConvertTo(context, destinationType))
            {
                return CanConvertResult.IsConvertibleByBaseConverter;
            }
            return CanConvertResult.NotConvertible;
        }

        /// <summary>
        /// For a generic type, the check uses its open definition, so implementations of
        /// List&lt;&gt; count for List&lt;int&gt;.
        /// </summary>
        private static bool InstantiableTypesExist(Type type)
        {
            if (type.IsGenericType)
            {
                type = type.GetGenericTypeDefinition();
            }
            return type.GetSerializableImplementingTypesWithDefaultConstructor().Any();
        }

        private static bool IsCompatibleGenericICollection(Type type)
        {
            return IsGenericInterface(type, typeof(ICollection<>));
        }

        private static bool IsCompatibleGenericIEnumerable(Type type)
        {
            return IsGenericInterface(type, typeof(IEnumerable<>));
        }

        /// <summary>
        /// True only for a closed generic interface whose definition equals genericInterfaceType
        /// and whose single type argument is string or has a string converter. For example,
        /// IEnumerable&lt;int&gt; passes only if ConverterFactory can convert string to int.
        /// </summary>
        private static bool IsGenericInterface(Type type, Type genericInterfaceType)
        {
            if (type.IsInterface && type.IsGenericType)
            {
                var genericTypeDef = type.GetGenericTypeDefinition();
                if (genericTypeDef == genericInterfaceType)
                {
                    var genericParameterTypes = type.GetGenericArguments();
                    var genericParamType = genericParameterTypes[0];
                    if (genericParamType == typeof(string) || ConverterExists(genericParamType))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool ConverterExists(Type type)
        {
            return ConverterFactory.ConverterExists(typeof(string), type);
        }

        /// <summary>
        /// System.Array itself has no element type, and GetRankEqualsOne returns true for it
        /// because it is not an array type, so it is accepted. ConvertToArray then builds a string
        /// array. Jagged arrays are rejected because their element type is an array.
        /// </summary>
        private bool IsSingleDimensionCompatibleArray(Type type)
        {
            if (typeof(Array).IsAssignableFrom(type))
            {
                var elementType = type.GetElementType();
                if (elementType == null)
                {
                    return GetRankEqualsOne(type);
                }
                if (!elementType.IsArray)
                {
                    if (elementType == typeof(string) || ConverterExists(elementType))
                    {
                        return GetRankEqualsOne(type);
                    }
                }
            }
            return false;
        }

        private bool GetRankEqualsOne(Type arrayType)
        {
            return !arrayType.IsArray || arrayType.GetArrayRank() == 1;
        }

        /// <summary>
        /// The string check must come before the IEnumerable check, because a string is itself
        /// enumerable and would otherwise be split into characters.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
            {
                return new CommaSeparableString();
            }
            var stringValue = value as string;
            if (stringValue != null)
            {
                return new CommaSeparableString(stringValue);
            }
            var enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                StringBuilder builder = new StringBuilder();
                // One less than the count, so no comma follows the last item. For {1, null, "a"}
                // the count is 3 and the limit is 2, giving "1",,"a" with each non-null item
                // quoted and the null left as an empty slot.
                var enumerableLength = GetEnumerableLength(enumerable) - 1;
                var i = 0;
                foreach (var item in enumerable)
                {
                    if (item != null)
                    {
                        stringValue = item.ToString();
                        builder.Append('"');
                        builder.Append(stringValue);
                        builder.Append('"');
                    }
                    if (i++ < enumerableLength)
                    {
                        builder.Append(',');
                    }
                }
                return new CommaSeparableString(builder.ToString());
            }
            return new CommaSeparableString(value.ToString());
        }

        /// <summary>
        /// Counts by enumerating fully, so ConvertFrom walks the sequence twice.
        /// </summary>
        private int GetEnumerableLength(IEnumerable e)
        {
            var count = 0;
            foreach (var item in e)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// A null value yields the destination type's default value before any category check. Any
        /// value other than a CommaSeparableString is rejected.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
            {
                return destinationType.GetDefaultValue();
            }
            var css = value as CommaSeparableString;
            if (css == null)
            {
                throw new NotSupportedException("Can only convert objects of type CommaSeparableString");
            }
            var canConvertResult = GetCanConvertResult(context, destinationType);

            switch (canConvertResult)
            {
                case CanConvertResult.IsObject:
                    // The same CommaSeparableString instance is returned, not a copy.
                    return value;
                case CanConvertResult.IsCompatibleGenericIEnumerable:
                    var genericParamType = destinationType.GetGenericArguments()[0];
                    // The element type comes from the interface's first generic argument.
                    return ConvertToGenericIEnumerable(css, genericParamType);
                case CanConvertResult.IsIEnumerable:
                    return ConvertToIEnumerable(css);
                case CanConvertResult.ImplementsCompatibleGenericICollection:
                    return ConvertToDestinationTypeAsICollection(css, destinationType);
                case CanConvertResult.ImplementsIList:
                    return ConvertToDestinationTypeAsIList(css, destinationType);
                case CanConvertResult.IsCompatibleArray:
                    return ConvertToArray(css, destinationType);
                case CanConvertResult.IsConvertibleFromString:
                    return ConvertFromStringRepresentation(css, destinationType);
                case CanConvertResult.IsConvertibleByBaseConverter:
                    return base.ConvertTo(context, culture, value, destinationType);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Whether the destination is ICollection&lt;T&gt; or IEnumerable&lt;T&gt;, the result is
        /// always a List&lt;T&gt;.
        /// </summary>
        private static object ConvertToGenericIEnumerable(CommaSeparableString value, Type genericParamType)
        {
            var genericMethod = typeof(CommaSeparableStringConverter)
                .GetMethod("CreateGenericICollection", BindingFlags.NonPublic | BindingFlags.Static);
            var closedMethod = genericMethod.MakeGenericMethod(genericParamType);
            return closedMethod.Invoke(null, new object[] { value });
        }

        private static object CreateGenericICollection<T>(CommaSeparableString value)
        {
            List<T> list = new List<T>();
            AddItems(value, list);
            return list;
        }

        /// <summary>
        /// Converts each element in order. The first element that cannot be converted throws,
        /// naming the string and T, and items added before it stay in the collection.
        /// </summary>
        private static void AddItems<T>(CommaSeparableString value, ICollection<T> collection)
        {
            bool valueCannotBeConverted;
            foreach (var s in value.Elements)
            {
                var item = ConverterFactory.Convert<string, T>(s, out valueCannotBeConverted);
                if (valueCannotBeConverted)
                {
                    throw new NotSupportedException(
                        string.Format("Cannot convert the string '{0}' to an object of Type '{1}'", s, typeof(T)));
                }
                collection.Add(item);
            }
        }

        /// <summary>
        /// The elements are returned as strings, with no per-element conversion.
        /// </summary>
        private static object ConvertToIEnumerable(CommaSeparableString value)
        {
            return value.Elements.Clone();
        }

        /// <summary>
        /// Instantiates the concrete type with its default constructor. It then fills it through
        /// AddItems, closed over the element type of the first compatible ICollection&lt;T&gt;
        /// found on destinationType. Without a concrete type it throws NotSupportedException.
        /// </summary>
        private static object ConvertToDestinationTypeAsICollection(CommaSeparableString value, Type destinationType)
        {
            var concreteType = IdentifyTargetType(destinationType);
            if (concreteType != null)
            {
                var interfaces = destinationType.GetInterfaces();
                foreach (var type in interfaces)
                {
                    if (IsCompatibleGenericICollection(type))
                    {
                        var collection = Activator.CreateInstance(concreteType);
                        var genericParamType = type.GetGenericArguments()[0];
                        var addMethod = typeof(CommaSeparableStringConverter)
                            .GetMethod("AddItems", BindingFlags.Static | BindingFlags.NonPublic);
                        var closedAddMethod = addMethod.MakeGenericMethod(genericParamType);
                        closedAddMethod.Invoke(null, new object[] { value, collection });
                        return collection;
                    }
                }
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unlike the generic path, elements are added as raw strings with no conversion.
        /// </summary>
        private static object ConvertToDestinationTypeAsIList(CommaSeparableString value, Type destinationType)
        {
            var concreteType = IdentifyTargetType(destinationType);
            if (concreteType == null)
            {
                throw new NotSupportedException();
            }
            var collection = (IList)Activator.CreateInstance(concreteType);
            foreach (var s in value.Elements)
            {
                collection.Add(s);
            }
            return collection;
        }

        /// <summary>
        /// A non-interface generic type is tested by its open definition. If that definition is one
        /// of the instantiable types, the closed destinationType itself is used; otherwise the
        /// first instantiable type is taken. With none, it falls back to List&lt;T&gt; for the
        /// compatible ICollection&lt;T&gt; interface. Because the loop does not stop, the last such
        /// interface wins.
        /// </summary>
        private static Type IdentifyTargetType(Type destinationType)
        {
            Type concreteType;
            var typeToTest = destinationType;
            if (typeToTest.IsGenericType && !typeToTest.IsInterface)
            {
                typeToTest = typeToTest.GetGenericTypeDefinition();
            }
            var instantiableTypes = typeToTest.GetSerializableImplementingTypesWithDefaultConstructor();
            if (instantiableTypes.Contains(typeToTest))
            {
                concreteType = destinationType;
            }
            else
            {
                concreteType = instantiableTypes.FirstOrDefault();
            }
            if (concreteType == null)
            {
                var interfaces = typeToTest.GetInterfaces();
                foreach (var type in interfaces)
                {
                    if (IsCompatibleGenericICollection(type))
                    {
                        var genericParamType = type.GetGenericArguments()[0];
                        var genericListType = typeof(List<>);
                        concreteType = genericListType.MakeGenericType(genericParamType);
                    }
                }
            }
            return concreteType;
        }

        private static object ConvertToArray(CommaSeparableString value, Type destinationType)
        {
            // The null element type of System.Array falls back to string.
            var elementType = destinationType.GetElementType() ?? typeof(string);
            var elements = value.Elements;
            var length = elements.Length;
            var array = Array.CreateInstance(elementType, length);
            bool valueCannotBeConverted;
            for (int i = 0; i < length; i++)
            {
                // Every element goes through ConverterFactory, and any failure aborts the whole
                // array with NotSupportedException.
                var converted = ConverterFactory.Convert(elements[i], elementType, out valueCannotBeConverted);
                if (valueCannotBeConverted)
                {
                    throw new NotSupportedException();
                }
                array.SetValue(converted, i);
            }
            return array;
        }

        private object ConvertFromStringRepresentation(CommaSeparableString css, Type destinationType)
        {
            var converter = TypeDescriptor.GetConverter(destinationType);
            // The culture given to ConvertTo is not passed on; the one-argument ConvertFrom uses
            // the current culture.
            return converter.ConvertFrom(css.ToString());
        }

        /// <summary>
        /// NotConvertible is zero, so the default value of the enum means no conversion.
        /// </summary>
        private enum CanConvertResult
        {
            NotConvertible = 0,
            IsObject = 1,
            IsCompatibleGenericIEnumerable = 2,
            IsIList = 3,
            IsIEnumerable = 4,
            ImplementsCompatibleGenericICollection = 5,
            ImplementsIList = 6,
            IsCompatibleArray = 7,
            IsConvertibleFromString = 8,
            IsConvertibleByBaseConverter = 9
        }
    }
}

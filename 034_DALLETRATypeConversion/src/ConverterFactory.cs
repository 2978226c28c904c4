/*
 * Chooses, builds and caches a converter object for each pair of source and target types, then
 * runs it. GetConverterType walks an ordered list of checks and returns the first converter type
 * that matches: equality, assignability, OLE date pairs, IConvertible, component-model
 * TypeConverters, cast operators, then string. GetConverter creates that type once and keeps the
 * result, even a null one, in a lock-guarded Hashtable keyed by TypeConversionPair. The overloads
 * that take Type arguments close the generic methods through reflection. Convert(object, Type)
 * caches the closed ProxyConvert method for each runtime type pair and reports failure through an
 * out flag instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DALLETRA.Extensions;
using System.Reflection;

namespace DALLETRA.TypeConversion
{
    public static class ConverterFactory
    {
        /// <summary>
        /// Key for the closed-method cache in Convert(object, Type), compared by default struct
        /// equality over both type fields.
        /// </summary>
        struct TypePair
        {
            public Type Type1;
            public Type Type2;
        }
        /// <summary>
        /// Used with GetInterface to test for IConvertible by name in CanUseConvertClass.
        /// </summary>
        static readonly string s_iConvertibleName = typeof(IConvertible).Name;
        static readonly string s_opExplicit = "op_Explicit";
        static readonly string s_opImplicit = "op_Implicit";

        /// <summary>
        /// Target types accepted by the IConvertible route; a target outside this list never gets a
        /// ConvertibleTypeConverter.
        /// </summary>
        static List<Type> s_convertibleClrTypes;
        /// <summary>
        /// Maps a TypeConversionPair to the built converter, or to null when no converter type
        /// matched, so a failed lookup is remembered too.
        /// </summary>
        static Hashtable s_converters;
        static Dictionary<TypePair, MethodInfo> s_converterMethods;
        /// <summary>
        /// Open generic method handles, looked up once here so the overloads that take Type
        /// arguments only need MakeGenericMethod.
        /// </summary>
        static MethodInfo s_getConverterMethod;
        static MethodInfo s_converterExistsMethod;
        static MethodInfo s_commutableConversionMethod;
        static MethodInfo s_convertMethod;

        static ConverterFactory()
        {
            s_converters = new Hashtable();
            s_converterMethods = new Dictionary<TypePair, MethodInfo>();
            // Type.EmptyTypes selects the parameterless generic overload rather than the one
            // taking (Type, Type).
            s_getConverterMethod = typeof(ConverterFactory).GetMethod("GetConverter", Type.EmptyTypes);
            s_converterExistsMethod = typeof(ConverterFactory).GetMethod("ConverterExists", Type.EmptyTypes);
            s_commutableConversionMethod = typeof(ConverterFactory).GetMethod("IsCommutableConversion", Type.EmptyTypes);
            List<Type> clrTypes = new List<Type>();
            clrTypes.Add(typeof(bool));
            clrTypes.Add(typeof(sbyte));
            clrTypes.Add(typeof(byte));
            clrTypes.Add(typeof(short));
            clrTypes.Add(typeof(ushort));
            clrTypes.Add(typeof(int));
            clrTypes.Add(typeof(uint));
            clrTypes.Add(typeof(long));
            clrTypes.Add(typeof(ulong));
            clrTypes.Add(typeof(float));
            clrTypes.Add(typeof(double));
            clrTypes.Add(typeof(decimal));
            clrTypes.Add(typeof(DateTime));
            clrTypes.Add(typeof(char));
            clrTypes.Add(typeof(string));
            s_convertibleClrTypes = clrTypes;
            // ProxyConvert is private, so NonPublic is needed for GetMethod to find it.
            s_convertMethod = typeof(ConverterFactory).GetMethod("ProxyConvert", 
                BindingFlags.NonPublic | BindingFlags.Static);
        }

        /// <summary>
        /// Return a converter for the supplied types
        /// </summary>
        /// <typeparam name="FromType">Source type</typeparam>
        /// <typeparam name="ToType">Destination type</typeparam>
        /// <returns>A converter that can be used to convert objects from one type to another</returns>
        /// <exception cref="System.MemberAccessException">Closed type is used to access open
        /// generic method. </exception> 
        public static object GetConverter(Type fromType, Type toType)
        {
            // Closes GetConverter<FromType, ToType> over the given types and calls it, so the
            // result is the same cached instance or null, typed as object.
            MethodInfo closedGenericMethod = s_getConverterMethod.MakeGenericMethod(fromType, toType);
            return closedGenericMethod.Invoke(null, new object[] { });
        }

        public static DynamicTypeConverter<FromType, ToType> GetConverter<FromType, ToType>()
        {
            // Check, build and Add all run under one lock, so two threads can't both miss and then
            // both Add the same key, which Hashtable.Add rejects.
            lock (s_converters)
            {
                TypeConversionPair tcp = new TypeConversionPair(typeof(FromType),
                    typeof(ToType));

                if (s_converters.ContainsKey(tcp))
                {
                    return (DynamicTypeConverter<FromType, ToType>)s_converters[tcp];
                }

                Type converterType = GetConverterType<FromType, ToType>();
                DynamicTypeConverter<FromType, ToType> converter;
                if (converterType == null)
                {
                    converter = null;
                }
                else
                {
                    // Created with its parameterless constructor; this single instance is then
                    // shared by every later caller for the pair.
                    converter = (DynamicTypeConverter<FromType, ToType>)Activator.CreateInstance(converterType);     
                }
                // A null converter is stored as well, so later calls for a pair that can't be
                // converted skip GetConverterType.
                s_converters.Add(tcp, converter);
                return converter;
            }
        }

        public static bool ConverterExists(Type fromType, Type toType)
        {
            // Open generic types can't run the closed method, so they are reported as having no
            // converter.
            if (fromType.ContainsGenericParameters ||
                toType.ContainsGenericParameters)
            {
                return false;
            }

            MethodInfo closedGenericMethod = s_converterExistsMethod.MakeGenericMethod(fromType, toType);
            return (bool)closedGenericMethod.Invoke(null, new object[] { });
        }
            
        public static bool ConverterExists<FromType, ToType>()
        {
            lock (s_converters)
            {
                TypeConversionPair tcp = new TypeConversionPair(typeof(FromType),
                    typeof(ToType));

                // A key present here counts as existing only when it maps to a non-null converter.
                if (s_converters.ContainsKey(tcp))
                {
                    return s_converters[tcp] != null;
                }
            }
            // Runs outside the lock and stores nothing: it only tests whether a converter type
            // exists, so a later GetConverter still does the full lookup.
            Type converterType = GetConverterType<FromType, ToType>();
            return converterType != null;
        }

       static Type GetConverterType<FromType, ToType>()
        {
            Type fromType = typeof(FromType);
            Type toType = typeof(ToType);

            //The order in which conversions are checked is inportant.  Many of these
            //conversions are lossy (and can cause exceptions be thrown).  We explicitly
            //do not want to use a lossy conversion (i.e. explicit or native) to perform
            //commutable conversions like datetime to double as we lose information when we
            //do this

            //Strict type equality
            if (fromType.Equals(toType))
            {
                // Same type on both sides, e.g. int to int, passes the value straight through.
                return typeof(NoConversionTypeConverter<FromType>);
            };

            //From type is assignable to To type 
            if (IsAssignable(fromType, toType))
            {
                // Covers subclass to base and class to implemented interface;
                // ImplicitTypeConverter then casts through object.
                return typeof(ImplicitTypeConverter<FromType, ToType>);
            }

            //DateTime to Double
            if (IsDateTimeToDoubleConversion(fromType, toType))
            {
                // DateTime implements IConvertible and double is in the CLR list, so without these
                // two checks first, DateTime to double would reach the ConvertibleTypeConverter
                // route instead of OLE Automation dates.
                return typeof(ToOleAutomationDateConverter);
            }

            //Double to DateTime
            if (IsDoubleToDateTimeConversion(fromType, toType))
            {
                return typeof(FromOleAutomationDateConverter);
            }

            //IConvertible Type To CLR Primitive
            if (CanUseConvertClass(fromType, toType))
            {
                // Example: int to string lands here because int implements IConvertible and string
                // is listed, so Convert(42, typeof(string)) yields "42" through
                // Convert.ChangeType.
                return typeof(ConvertibleTypeConverter<FromType, ToType>);
            }

            //Native Type Conversion
            if (CanUseNativeTypeConverter(fromType, toType))
            {
                // Asks the component-model converter of the source type whether it can convert to
                // the target.
                return typeof(NativeTypeConverter<FromType, ToType>);
            }

            //Reverse Native Type Converter
            if (CanUseReverseNativeTypeConverter(fromType, toType))
            {
                // Falls back to the target type's converter, asked whether it can convert from the
                // source.
                return typeof(ReverseNativeTypeConverter<FromType, ToType>);
            }

            //There is an explicit cast from FromType to ToType or
            //ToType to FromType
            if (HasExplicitCast(fromType, toType))
            {
                // HasCast looks on both types, but only for operators that take FromType and
                // return ToType.
                return typeof(ExplicitTypeConverter<FromType, ToType>);
            }

            //There is an implicit cast from FromType to ToType or
            //ToType to FromType
            if (HasImplicitCast(fromType, toType))
            {
                return typeof(ImplicitTypeConverter<FromType, ToType>);
            }

            //ToType is a string
            if (toType == typeof(string))
            {
                // Last resort for string targets, used only when every earlier check failed.
                return typeof(ToStringConverter<FromType>);
            }

            // null makes GetConverter cache a null converter and makes ConverterExists report
            // false.
            return null;
        }

       static bool IsDateTimeToDoubleConversion(Type fromType, Type toType)
        {
            return fromType == typeof(DateTime) && toType == typeof(Double);
        }

       static bool IsDoubleToDateTimeConversion(Type fromType, Type toType)
       {
           return fromType == typeof(Double) && toType == typeof(DateTime);
       }

       static bool CanUseConvertClass(Type fromType, Type toType)
        { 
            // GetInterface matches by name and also finds the interface when it is inherited
            // through a base type.
            return fromType.GetInterface(s_iConvertibleName) != null &&
                    IsConvertibleClrType(toType);
        }

       static bool IsAssignable(Type fromType, Type toType)
       {
           return toType.IsAssignableFrom(fromType);
       }

       static bool HasExplicitCast(Type fromType, Type toType)
       {
           return HasCast(s_opExplicit, fromType, toType);
       }

       static bool HasImplicitCast(Type fromType, Type toType)
       {
           return HasCast(s_opImplicit, fromType, toType);
       }

       static bool HasCast(string methodName, Type fromType, Type toType)
       {
           // Searches operators declared on FromType first, then on ToType.
           return CastMethodExists(methodName, fromType, fromType, toType) ||
            CastMethodExists(methodName, toType, fromType, toType);
       }

       static bool CastMethodExists(string methodName, Type hostType, Type fromType, Type toType)
       {
           return CastMethod(methodName, hostType, fromType, toType) != null;
       }

       internal static MethodInfo CastMethod(string methodName, Type hostType, Type fromType, Type toType)
       {
           MethodInfo castMethod = null;
           // FlattenHierarchy adds public static members of base classes, so operators declared on
           // a base type are found too.
           MethodInfo[] methods = hostType.GetMethods(
            BindingFlags.Public |
            BindingFlags.Static |
            BindingFlags.FlattenHierarchy);

           foreach (MethodInfo method in methods)
           {
               // The return type must match exactly, while the parameter only has to accept
               // FromType, e.g. an operator taking a base class matches a derived source.
               if (method.Name == methodName &&
                method.ReturnType == toType)
               {
                   ParameterInfo[] parameters = method.GetParameters();
                   if (parameters.Length != 1)
                   {
                       continue;
                   }

                   ParameterInfo parameter = parameters[0];
                   if (parameter.ParameterType.IsAssignableFrom(fromType))
                   {
                       castMethod = method;
                       // The first match in GetMethods order wins.
                       break;
                   }
               }
           }
           return castMethod;
       }
       static bool IsConvertibleClrType(Type type)
        {
            return s_convertibleClrTypes.Contains(type);
        }

        static bool CanUseNativeTypeConverter(Type fromType, Type toType)
        {
            TypeConverter tc = TypeDescriptor.GetConverter(fromType);
            return tc.CanConvertTo(toType);
        }

        static bool CanUseReverseNativeTypeConverter(Type fromType, Type toType)
        {
            TypeConverter tc = TypeDescriptor.GetConverter(toType);
            return tc.CanConvertFrom(fromType);
        }

        public static bool IsCommutableConversion(Type type1, Type type2)
        {
            MethodInfo closedGenericMethod = s_commutableConversionMethod.MakeGenericMethod(type1, type2);
            return (bool)closedGenericMethod.Invoke(null, new object[] { });
        }

        public static bool IsCommutableConversion<T1, T2>()
        {
            // Example: DateTime and double are commutable, since DateTime to double and double to
            // DateTime each get an OLE Automation date converter.
            return ConverterExists<T1, T2>() &&
                    ConverterExists<T2, T1>();
        }
      
        public static object Convert(object obj, Type toType, out bool failed)
        {
            // failed starts false and is set true only for a null toType, a missing converter or a
            // conversion that throws.
            failed = false;
            if (toType == null)
            {
                failed = true;
                return null;
            }
            if (obj == null)
            {
                // A null object is not a failure; the caller gets what
                // TypeExtensions.GetDefaultValue returns for toType.
                return TypeExtensions.GetDefaultValue(toType);
            }
            MethodInfo closedGenericMethod;
            // Keyed by the object's runtime type, not the static type at the call site, so a boxed
            // int is converted as int.
            var tp = new TypePair
            {
                Type1 = obj.GetType(),
                Type2 = toType
            };
            // This cache is locked because Dictionary is not safe for concurrent writers.
            lock (s_converterMethods)
            {
                if (!s_converterMethods.TryGetValue(tp, out closedGenericMethod))
                {
                    closedGenericMethod = s_convertMethod.MakeGenericMethod(obj.GetType(), toType);
                    s_converterMethods[tp] = closedGenericMethod;
                }
            }
            // ProxyConvert packs the result and the failure flag into one struct, so both come
            // back as Invoke's single return value; conversion exceptions are already caught
            // inside Convert<FromType, ToType>.
            ConversionInfo info = (ConversionInfo)closedGenericMethod.Invoke(null, new[] { obj });
            failed = info.Failed;
            return info.ConvertedObject;
        }

        struct ConversionInfo
        {
            public object ConvertedObject;
            public bool Failed;
        }
        static ConversionInfo ProxyConvert<FromType, ToType>(FromType obj)
        {
            ConversionInfo response = new ConversionInfo();
            // Passing response.Failed as the out argument writes the flag straight into the struct
            // field.
            response.ConvertedObject = Convert<FromType, ToType>(obj, out response.Failed);
            return response;
        }
        public static ToType Convert<FromType, ToType>(FromType obj, out bool failed)
        {
            // Null input returns default with failed false, before any converter lookup.
            if (obj == null)
            {
                failed = false;
                return default(ToType);
            }
            DynamicTypeConverter<FromType, ToType> converter = GetConverter<FromType, ToType>();

            // null here means GetConverterType found no rule for the pair.
            if (converter == null)
            {
                failed = true;
                return default(ToType);
            }

            try
            {
                ToType retVal = converter.Convert(obj);
                failed = false;
                return retVal;
            }
            catch
            {
                // Any exception from the converter, e.g. FormatException from ChangeType on "abc"
                // to int, becomes failed with default(ToType).
                failed = true;
                return default(ToType);
            }
        }
    }
}

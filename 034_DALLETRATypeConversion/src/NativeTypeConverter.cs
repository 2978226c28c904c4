/*
 * Converts through the System.ComponentModel TypeConverter of the source type by calling ConvertTo
 * with the target type; its exceptions propagate to the caller.
 */
using System;

using System.ComponentModel;

namespace DALLETRA.TypeConversion
{
   /// <summary>
   /// A conversion strategy based upon Native System.ComponentModel.TypeConverters
   /// </summary>
   /// <typeparam name="FromType"></typeparam>
   /// <typeparam name="ToType"></typeparam>
    [Serializable]  
    public class NativeTypeConverter<FromType, ToType> : DynamicTypeConverter<FromType, ToType>
    {
        /// <summary>
        /// Static per closed generic type, so each FromType and ToType pairing looks up its
        /// converter once, in the static constructor.
        /// </summary>
        static TypeConverter s_tc;

        static NativeTypeConverter()
        {
            s_tc = TypeDescriptor.GetConverter(typeof(FromType));
        }

        public override ToType Convert(FromType data)
        {
            return (ToType)s_tc.ConvertTo(data, typeof(ToType));  
        }

        public override bool ConversionGuaranteed { get { return false; } }
    }
}

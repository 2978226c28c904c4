/*
 * Converts through the TypeConverter of the target type by calling ConvertFrom on the source
 * value; it is chosen when the source type's own converter can't reach the target.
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
    public class ReverseNativeTypeConverter<FromType, ToType> : DynamicTypeConverter<FromType, ToType>
    {
        /// <summary>
        /// One field per closed generic type, filled once by the static constructor.
        /// </summary>
        static TypeConverter s_tc;

        static ReverseNativeTypeConverter()
        {
            s_tc = TypeDescriptor.GetConverter(typeof(ToType));
        }

        public override ToType Convert(FromType data)
        {
            return (ToType)s_tc.ConvertFrom(data);  
        }

        public override bool ConversionGuaranteed { get { return false; } }
    }
}

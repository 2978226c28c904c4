/*
 * Converts through System.Convert.ChangeType, used when the source implements IConvertible and the
 * target is a listed CLR type; only string targets count as guaranteed.
 */
using System;

namespace DALLETRA.TypeConversion
{
    [Serializable]
    public class ConvertibleTypeConverter<FromType, ToType> : DynamicTypeConverter<FromType, ToType>
    {
        public override ToType Convert(FromType data)
        {
            return (ToType)System.Convert.ChangeType(data, typeof(ToType));
        }

        public override bool ConversionGuaranteed
        {
            get
            {
                return typeof(ToType) == typeof(string);
            }
        }
    }
}

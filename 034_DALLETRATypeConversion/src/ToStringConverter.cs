/*
 * Converts a value to string by calling its ToString, so a null reference argument throws before
 * any string is produced.
 */
using System;

namespace DALLETRA.TypeConversion
{
    [Serializable]   
    public class ToStringConverter<FromType> : DynamicTypeConverter<FromType, String>
    {

        public override String Convert(FromType data)
        {
            return data.ToString();
        }

        public override bool  ConversionGuaranteed
        {
            get { return true; }
        }
    }
}

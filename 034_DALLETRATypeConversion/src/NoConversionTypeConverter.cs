/*
 * Identity converter for same-type pairs: Convert returns its argument unchanged and is always
 * reported as guaranteed.
 */
using System;

namespace DALLETRA.TypeConversion
{
    [Serializable]
    public class NoConversionTypeConverter<T> : DynamicTypeConverter<T, T>
    {
        public override T  Convert(T data)
        {
            return data;
        }

        public override bool ConversionGuaranteed
        {
            get { return true; }
        }
    }
}

using System;

using DALLETRA.Extensions;

namespace DALLETRA.TypeConversion
{
    /// <summary>
    /// Provides dynamic type conversion logic
    /// </summary>
    /// <typeparam name="FromType">Source type</typeparam>
    /// <typeparam name="ToType">Destination type</typeparam>
    [Serializable]
    public abstract class DynamicTypeConverter<FromType, ToType>
    {
        protected static readonly string OpExplicitName = "op_Explicit";
        protected static readonly string OpImplicitName = "op_Implicit";

        /// <summary>
        /// Convert an object of type FromType to an object of type ToType
        /// </summary>
        /// <param name="data"></param>
        /// <exception cref="Exception">Conversion Failed </exception>
        /// <returns>An object of type ToType</returns>
        public abstract ToType Convert(FromType data);

        /// <summary>
        /// Indicates whether the conversion is guaranteed to succeed.  
        /// Implicit and Generic Type Conversion is guaranteed to succeed, 
        /// whereas native and explicit conversion may fail, and calls back
        /// to the underlying runtime - which may or may not throw an exception
        /// </summary>
        public abstract bool ConversionGuaranteed { get; }

        /// <summary>
        /// Swallows any exception from Convert and reports it through failed, returning
        /// default(ToType) instead, so callers can branch on a failed conversion without a try
        /// block.
        /// </summary>
        public ToType TryConvert(FromType data, out bool failed)
        {
            ToType convertedObject;
            try
            {
                convertedObject = Convert(data);
                failed = false;
            }
            catch
            {
                // For a value-type ToType this is the zero value, so the return alone cannot tell
                // a failed conversion from a converted zero; read failed.
                convertedObject = default(ToType);
                failed = true;
            }

            return convertedObject;
        }
    }
}

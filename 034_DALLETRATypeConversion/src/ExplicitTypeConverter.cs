using System;
using System.Linq;
using System.Reflection;

using DALLETRA.Extensions;

namespace DALLETRA.TypeConversion
{
    /// <summary>
    /// A conversion strategy based upon the explicit/implicit cast operators using reflection if necessary.
    /// </summary>
    /// <typeparam name="FromType"></typeparam>
    /// <typeparam name="ToType"></typeparam>
    
    [Serializable]
     public class ExplicitTypeConverter<FromType, ToType> : DynamicTypeConverter<FromType, ToType>
    {
        public override ToType Convert(FromType data)
        {
            ToType conversion;
            if (ConvertUsingMethod(OpExplicitName, data, out conversion))
            {
                return conversion;
            }
            throw new MissingMethodException(
                string.Format("No explicit operator method could be found in either {0} or {1}",
                typeof(FromType), typeof(ToType))); 
        }

        /// <summary>
        /// Search for a method with the name passed in and containing an (explicit) cast from FromType
        /// to ToType.  The search occurs in both FromType and ToType.
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="data"></param>
        /// <param name="conversion"></param>
        /// <returns></returns>
        protected virtual bool ConvertUsingMethod(string methodName, FromType data, out ToType conversion)
        {
            bool found = false;
            conversion = default(ToType);
            // Searches the source type first, so an operator declared there wins over one declared
            // on the target type.
            MethodInfo method = 
                ConverterFactory.CastMethod(methodName, typeof(FromType), typeof(FromType), typeof(ToType));
            
            if (method == null)
            {
                method = ConverterFactory.CastMethod(methodName, typeof(ToType), typeof(FromType), typeof(ToType));
            }
            if (method != null)
            {
                // Exceptions thrown by the operator come back wrapped in
                // TargetInvocationException.
                conversion = (ToType)method.Invoke(null, new object[] { data });
                found = true;
            }
            return found;
        }

        public override bool ConversionGuaranteed
        {
            get { return false; }
        }
    }
}

/*
 * Converts by a plain cast when ToType is assignable from FromType, otherwise through an
 * op_Implicit operator found by the inherited method search, and throws MissingMethodException
 * when there is none.
 */
using System;


namespace DALLETRA.TypeConversion
{
    [Serializable]
    public class ImplicitTypeConverter<FromType, ToType> : ExplicitTypeConverter<FromType, ToType>
    {
        public override ToType Convert(FromType data)
        { 
            if(typeof(ToType).IsAssignableFrom(typeof(FromType)))
            {
                // Going through object lets the compiler accept a cast between two unrelated type
                // parameters.
                object o = data;
                return (ToType)o;
            }
            ToType conversion;           
            if (ConvertUsingMethod(OpImplicitName, data, out conversion)) 
            {
                return conversion;
            }
            throw new MissingMethodException(
                string.Format("No implicit operator method could be found in either {0} or {1}",
                typeof(FromType), typeof(ToType)));
        }
          
        public override bool  ConversionGuaranteed
        {
	        get 
	        { 
		        return true;
	        }
        }
    }
}

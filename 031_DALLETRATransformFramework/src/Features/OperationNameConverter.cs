/*
 * Supplies a designer with the operation names registered on an OperationInvoker as standard
 * values for a property. GetStandardValuesSupported requires a context with an instance, and
 * GetStandardValues then resolves that instance and lists its names when it is an
 * OperationInvoker.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace DALLETRA.TransformFramework.Features
{
    internal sealed class OperationNameConverter : TypeConverter
    {
        public OperationNameConverter() { }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return context != null && context.Instance != null;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            OperationInvoker invoker = IdentifyInstance(context) as OperationInvoker;

            if(invoker != null)
            {
                return new TypeConverter.StandardValuesCollection(invoker.GetRegisteredOperationNames());
            }
            else
            {
                return new TypeConverter.StandardValuesCollection(null);
            }
        }

        private static object IdentifyInstance(ITypeDescriptorContext context)
        {
            object instance = context.Instance;

            if(instance is IEnumerable)
            {
                // When several objects are selected together, only the first is inspected; an
                // empty collection yields null, so no names are listed.
                return (instance as IEnumerable).OfType<object>().FirstOrDefault();
            }

            return instance;
        }
    }
}

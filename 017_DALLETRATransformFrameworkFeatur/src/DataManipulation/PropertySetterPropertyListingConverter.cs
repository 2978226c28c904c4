/*
 * Lists properties for property setter blocks, including writeable ones. It uses the type
 * arguments that the inspected object's runtime type passes to PropertySetter<,>.
 */
using System;
using DALLETRA.Common;
using DALLETRA.Extensions;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    internal sealed class PropertySetterPropertyListingConverter : PropertyListingConverter
    {
        public PropertySetterPropertyListingConverter()
        {
            IncludeWriteableProperties = true;
        }

        protected override Type[] GetTypeArguments(object obj)
        {
            // obj must not be null, because GetType is called on it directly.
            Type type = obj.GetType();

            return type.GetBaseGenericArguments(typeof (PropertySetter<,>));
        }
    }
}

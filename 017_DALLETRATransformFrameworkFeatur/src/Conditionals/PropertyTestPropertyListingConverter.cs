/*
 * Lists properties of PropertyTest<,> objects, readable ones included, taking type arguments from
 * the object's runtime type matched against that generic base.
 */
namespace DALLETRA.TransformFramework.Features.Conditionals
{
    using System;
    using Common;
    using Extensions;

    internal sealed class PropertyTestPropertyListingConverter : PropertyListingConverter
    {
        public PropertyTestPropertyListingConverter()
        {
            IncludeReadableProperties = true;
        }

        protected override Type[] GetTypeArguments(object obj)
        {
            Type type = obj.GetType();
            // Uses the runtime type, not the declared type.
            return type.GetBaseGenericArguments(typeof(PropertyTest<,>));
        }
    }
}

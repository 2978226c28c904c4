/*
 * Lists properties for PropertyGetter components; it includes readable properties and takes its
 * type arguments from the PropertyGetter<,> base of the object's runtime type.
 */
using System;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    internal sealed class PropertyGetterPropertyListingConverter : PropertyListingConverter
    {
        public PropertyGetterPropertyListingConverter()
        {
            IncludeReadableProperties = true;
        }

        #region Protected Members

        protected override Type[] GetTypeArguments(object obj)
        {
            var objType = obj.GetType();
            // Calls obj.GetType(), so obj must not be null.
            return objType.GetBaseGenericArguments(typeof (PropertyGetter<,>));
        }

        #endregion
    }
}

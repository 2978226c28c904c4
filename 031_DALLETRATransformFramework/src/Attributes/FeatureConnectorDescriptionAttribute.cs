/*
 * Tags a class with a connector name and a description key resolved against a resource type, all
 * passed to the base; repeatable and inherited by subclasses.
 */
using System;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;


namespace DALLETRA.TransformFramework.Attributes
{
    [Serializable()]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class FeatureConnectorDescriptionAttribute : NameAndLocalizedDescriptionAttribute
    {

        public FeatureConnectorDescriptionAttribute(string name, Type resourceType, string descriptionKey)
            : base(name, resourceType, descriptionKey)
        {
        }

    }

}

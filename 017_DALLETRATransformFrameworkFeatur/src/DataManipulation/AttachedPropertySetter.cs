/*
 * Writes each value arriving on the Set plug into a named property of a target object. The target
 * and the property name are both supplied by the AttachedPropertyCoordinator base.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Common.Extensions;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_AttachedPropertySetter",
        DescriptionKey = "Description_AttachedPropertySetter")]
    [FeatureConnectorDescription("Set", typeof(TextResources), "FCD_AttachedPropertySetter_Set")]
    public class AttachedPropertySetter<T> : AttachedPropertyCoordinator<T>
    {
        public AttachedPropertySetter()
        {
        }

        public AttachedPropertySetter(string name) : base(name)
        {
        }


        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug<T>("Set", SetValue);
        }


        protected virtual void SetValue(T value)
        {
            // Target and PropertyName are read once into locals so the check and the write use the
            // same pair. A null target, or a null, empty or whitespace-only name, drops the value
            // without error.
            object target = Target;
            string propertyName = PropertyName;

            if (null == target || string.IsNullOrWhiteSpace(propertyName))
                return;

            target.SetValue(propertyName, value);
        }
    }
}

/*
 * Clears an attached property value of type T on a target object whenever the property name or the
 * target is set. Each setter override lets the base store the new value and then calls ClearValue,
 * which reads both current values back and clears only when both are usable.
 */
using System;
using DALLETRA.Common.Extensions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    [Serializable]
	[Feature(
		ResourceType = typeof(TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_AttachedPropertyClearer",
		DescriptionKey = "Description_AttachedPropertyClearer")
	]
	public class AttachedPropertyClearer<T> : AttachedPropertyCoordinator<T>
    {
        #region Ctors

        public AttachedPropertyClearer()
        {
        }

        public AttachedPropertyClearer(string name) : base(name)
        {

        }

        #endregion


        #region Overrides

        protected override void SetPropertyName(string name)
        {
            // ClearValue reads PropertyName, so the base call has to run first for the new name to
            // be the one cleared.
            base.SetPropertyName(name);
            ClearValue();
        }

        protected override void SetTarget(object target)
        {
            base.SetTarget(target);
            ClearValue();
        }

        #endregion


        #region Behaviour

        private void ClearValue()
        {
            object target = this.Target;
            string propName = this.PropertyName;

            // If only one of the two values has been given so far, nothing happens; the clear runs
            // once the other setter supplies the missing value.
            if (target != null && !String.IsNullOrWhiteSpace(propName))
            {
                AttachedProperties.ClearValue<T>(target, propName);
            }
        }

        #endregion
    }
}

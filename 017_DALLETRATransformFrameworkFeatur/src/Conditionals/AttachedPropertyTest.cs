using System;

using DALLETRA.Common.Attributes;
using DALLETRA.Common.Extensions;
using DALLETRA.Events;
using DALLETRA.Filters;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Conditionals {
    /// <summary>
    /// Evaluates the data against an attached property.
    /// </summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_AttachedPropertyTest", DescriptionKey = "Description_AttachedPropertyTest")]
    [FeatureConnectorDescription("PropertyName", typeof(TextResources), "FCD_AttachedPropertyTest_PropertyName")]
    public class AttachedPropertyTest<T, U> : InOutTest<T, U> where T : class {
        /// <summary>
        /// A null or whitespace name makes every input fail the test.
        /// </summary>
        private string m_propertyName;

        /// <summary>
        /// Initialises new instance.
        /// </summary>
        public AttachedPropertyTest() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public AttachedPropertyTest(string name)
            : base(name) {
        }

        /// <summary>
        /// Initialises new instance with given name and filter.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        /// <param name="filter">the filter object to use, or <c>null</c> if the filter will be set later</param>
        public AttachedPropertyTest(string name, IFilter<U> filter)
            : base(name, filter) {
        }

        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            AddPlug<string>("PropertyName", SetPropertyName);
        }

        [LocalizedDescription(typeof(TextResources), "LD_AttachedPropertyTest_PropertyName")]
        public string PropertyName {
            get {
                return m_propertyName;
            }
            set {
                m_propertyName = value;
            }
        }

        protected virtual void SetPropertyName(string name) {
            PropertyName = name;
        }

        /// <summary>
        /// The test fails when the data is null, the name is blank, or there is no attached value
        /// of type U under that name; otherwise the filter decides.
        /// </summary>
        protected override void In(T data) {
            bool result = false;

            string propertyName = PropertyName;
            if (data != null && !String.IsNullOrWhiteSpace(propertyName)) {
                U attachedValue;
                if (AttachedProperties.TryGetValue<U>(data, propertyName, out attachedValue)) {
                    result = PassesFilter(attachedValue);
                }
            }

            // The original data is always forwarded, together with the result.
            TriggerOutputs(data, result);
        }
    }
}

using System;

using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Attributes;

using IResources = DALLETRA.Resources.TextResources;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// Provides a configured and supplied group for the serialisation of features.
    /// </summary>
    /// <remarks>
    /// This class, whilst serving no functional purpose, allows for later deserialisation
    /// of this group type in the absence of customised supplements.
    /// </remarks>
    [Serializable()]
    [Feature(ResourceType = typeof(IResources), TemplateNameKey = "Template_ConcreteConfigurableFeatureGroup", UserFacing = true, DescriptionKey = "Description_ConcreteConfigurableFeatureGroup")]
    [FeatureCategory(typeof(IResources), "Category_Groups")]
    public class ConcreteConfigurableFeatureGroup : ConfigurableFeatureGroup
    {
        /// <summary>
        /// Initialises a new instance of <see cref="ConcreteConfigurableFeatureGroup"/>
        /// with default field values.
        /// </summary>
        public ConcreteConfigurableFeatureGroup()
        {
        }

        /// <summary>
        /// Initialises a new instance of <see cref="ConcreteConfigurableFeatureGroup"/>
        /// with the given input parameters.
        /// </summary>
        /// <param name="name">The name.</param>
        public ConcreteConfigurableFeatureGroup(string name)
            : base(name)
        {
        }
    }
}

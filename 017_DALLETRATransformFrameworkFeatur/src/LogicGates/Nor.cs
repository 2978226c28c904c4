using System;

using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.LogicGates {
    /// <summary>
    /// Outputs the negation of the inclusive logical disjunction of the inputs.
    /// </summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Nor", DescriptionKey = "Description_Nor")]
    public class Nor : LogicGate {
        /// <summary>
        /// Initialises new instance.
        /// </summary>
        public Nor() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public Nor(String name)
            : base(name) {
        }

        /// <summary>
        /// True only when both inputs are false: (false,false) gives true, and any true input gives
        /// false.
        /// </summary>
        protected override bool GetOutput(bool inputA, bool inputB) {
            return !inputA && !inputB;
        }
    }
}

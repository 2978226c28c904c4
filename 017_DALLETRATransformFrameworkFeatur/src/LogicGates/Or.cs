using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.LogicGates
{
    /// <summary>
    ///  Computes (A or B).
    /// </summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, 
        TemplateNameKey = "Template_Or", DescriptionKey = "Description_Or")]
    public class Or : LogicGate
    {
        /// <summary>
        /// Initialises a new unnamed instance of the <see cref="Or"/> class.
        /// </summary>
        public Or() { }

        /// <summary>
        /// Initialises a new instance of the <see cref="Or"/> class.
        /// </summary>
        /// <param name="name">
        /// A <see cref="String"/> representing the new instance's name.
        /// </param>
        public Or(String name)
            : base(name)
        { }
        
        /// <summary>
        /// Gets the output to propagate through the connected <see cref="ISocket"/>
        /// instances and external objects.
        /// </summary>
        /// <param name="inputA">The value of the first input.</param>
        /// <param name="inputB">The value of the second input.</param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        protected override Boolean GetOutput(Boolean inputA, Boolean inputB)
        {
            // The non-short-circuit operator is used; both inputs are already plain values, so the
            // result equals the logical OR.
            return inputA | inputB;
        }
    }
}

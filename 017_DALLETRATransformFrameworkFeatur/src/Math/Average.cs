/*
 * Computes the arithmetic mean of incoming double values using LINQ's Average. Calculate is the
 * override point of EnumerableCalculationBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.Math
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_Average",
        DescriptionKey = "Description_Average")]
    public class Average : EnumerableCalculationBase<double>
    {
        public Average()
        {
        }

        public Average(string name) : base(name)
        {
        }


        protected override double Calculate(IEnumerable<double> values)
        {
            // For example, 2, 4 and 9 give 5. An empty sequence makes Average throw
            // InvalidOperationException.
            return values.Average();
        }
    }
}

/*
 * Computes the arithmetic mean of a set of unit values. The base calculation class supplies the
 * values and a selector that turns each one into a double; this class just averages those doubles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Units;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Math
{
    [FeatureAttribute(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_UnitsAverage",
        DescriptionKey = "Description_UnitsAverage")]
    [Serializable]
    public class UnitsAverage<T, TBaseUnit> : UnitsEnumerableCalculationBase<T, TBaseUnit>
        where T : Unit<TBaseUnit>
        where TBaseUnit : Unit<TBaseUnit>
    {
        #region Constructors

        public UnitsAverage()
        {
        }

        public UnitsAverage(string name) : base(name)
        {
        }

        #endregion

        #region Protected Members

        protected override double CalculateInternal(IEnumerable<T> values, Func<T, double> selector)
        {
            // Enumerable.Average throws InvalidOperationException on an empty sequence, so the
            // caller must handle an empty input.
            return values.Average(selector);
        }

        #endregion
    }
}

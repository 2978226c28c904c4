/*
 * Adds two unit quantities of the same base unit. UnitsSumBase collects the operands and calls
 * PerformOperation, which here uses the unit type's + operator.
 */
using System;
using DALLETRA.Common.Extensions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features.Math
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_UnitsAdder",
        DescriptionKey = "Description_UnitsAdder")]
    public class UnitsAdder<T, TBaseUnit> : UnitsSumBase<T, TBaseUnit>
        where T : Unit<TBaseUnit>
        where TBaseUnit : Unit<TBaseUnit>
    {
        public UnitsAdder()
        {
        }

        public UnitsAdder(string name)
            : base(name)
        {
        }

        protected override T PerformOperation(T a, T b)
        {
            // The operator's result is cast back to T, so the sum's runtime type must be T or
            // derived from it. Otherwise the cast throws InvalidCastException.
            return (T) (a + b);
        }
    }
}

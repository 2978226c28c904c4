/*
 * Subtracts two unit values of the same base unit, as the operation the shared units sum base
 * class applies to its two inputs.
 */
using System;

using DALLETRA.Extensions;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Math;
using DALLETRA.TypeBrowser;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features.Math
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_UnitsSubtractor",
		DescriptionKey = "Description_UnitsSubtractor")]
	public class UnitsSubtractor<T, TBaseUnit> : UnitsSumBase<T, TBaseUnit>
		where T : Unit<TBaseUnit>
		where TBaseUnit : Unit<TBaseUnit>
	{
		public UnitsSubtractor()
		{
		}

		public UnitsSubtractor(string name)
			: base(name)
		{
		}

		protected override T PerformOperation(T a, T b)
		{
			// The result is b subtracted from a, cast back to T; the cast throws
			// InvalidCastException if the operator returns a value that is not a T.
			return (T)(a - b);
		}
	}
}

using System;

using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features.Math
{
	/// <summary>
	/// Calculates the product (multiplication) of two inputs, 'In', which are values with units
	/// attached (i.e. <see cref="UnitBase"/> derived). Normally when such events are received we
	/// can only be sure they are of type UnitBase (which doesn't contain 100 per cent information
	/// about the unit) as they have been serialised and sent between processes (and machines).
	/// 
	/// This feature will (try to) remap the serialised units into their unit specific versions,
	/// which means we can perform the multiplication using CLR rules for generics (and therefore
	/// Unit<>)... 
	/// </summary>
	[FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_UnitsMultiplier", DescriptionKey="Description_UnitsMultiplier")]
	[Serializable]
	public class UnitsMultiplier : UnitsProductBase
	{
		public UnitsMultiplier()
		{
		}

		public UnitsMultiplier(string name)
			:
			base(name)
		{
		}

		/// <summary>
		/// The result's unit comes from the operator on the runtime unit types, so metres times
		/// metres gives square metres rather than plain metres.
		/// </summary>
		protected override UnitBase PerformOperation(UnitBase a, UnitBase b)
		{
			return a * b;
		}
	}
}

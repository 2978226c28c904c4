/*
 * Computes the standard deviation of a sequence of unit values, using the selector to read each
 * value as a double. The Sample property chooses sample or population form, and too little data is
 * reported through Throw.
 */
using System;
using System.ComponentModel;

using DALLETRA.Common;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.Math
{
	[FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_UnitsStandardDeviation", DescriptionKey="Description_UnitsStandardDeviation")]
	[Serializable]
	public class UnitsStandardDeviation<T, TBaseUnit> :
		UnitsEnumerableCalculationBase<T, TBaseUnit>
		where T : Unit<TBaseUnit>
		where TBaseUnit : Unit<TBaseUnit>
	{
		public UnitsStandardDeviation()
		{
		}

		public UnitsStandardDeviation(string name)
			:
			base(name)
		{
		}

		/// <summary>
		/// The true default agrees with DefaultValue(true), so property designers treat true as
		/// unmodified.
		/// </summary>
		private bool m_sample = true;

		[LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
		[LocalizedDescription(typeof(TextResources), "LD_UnitsStandardDeviation_Sample")]
		[DefaultValue(true)]
		public bool Sample
		{
			get { return m_sample; }
            set { m_sample = value; }
		}

		protected override double CalculateInternal(System.Collections.Generic.IEnumerable<T> values, Func<T, double> selector)
		{
			// Read once, so the data check and the calculation use the same sample setting.
			bool sample = Sample;
			if (StandardDeviationHelper.CanCalculate(values, sample))
			{
				return values.StdDev(selector, sample);
			}
			else
			{
				Throw(TextResources.ErrMsg_InsufficientDataForSDCalc, true);
				// Zero is returned only if Throw hands control back.
				return 0;
			}
		}
	}
}

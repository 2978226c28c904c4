using System;
using System.Collections.Generic;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Math
{
	/// <summary>
	/// A feature that calculates the standard deviation of the values it is sent.
	/// </summary>
	[Serializable]
	[Feature( ResourceType=typeof(TextResources), UserFacing=true, TemplateNameKey="Template_StandardDeviation", DescriptionKey="Description_StandardDeviation" )]
	public class StandardDeviation : EnumerableCalculationBase<double>
	{
		#region Construction

		/// <summary>
		/// Initialises a new instance of the <see cref="StandardDeviation"/> class.
		/// </summary>
		public StandardDeviation()
		{
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="StandardDeviation"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public StandardDeviation( string name )
			: base( name )
		{
		}

		#endregion

		#region Public members

		#region Sample

		/// <summary>
		/// Defaults to the sample form, matching the DefaultValue attribute on the property.
		/// </summary>
		private bool m_sample = true;

		/// <summary>
		/// Gets or sets a value indicating whether the feature assumes sample standard deviation or population standard deviation.
		/// </summary>
		/// <value><c>true</c> if sample SD; otherwise <c>false</c> for population SD.</value>
		[LocalizedCategory( typeof(TextResources), "Category_Behaviour" )]
		[DefaultValue( true )]
		[LocalizedDescription( typeof(TextResources), "LD_StandardDeviation_Sample" )]
		public bool Sample
		{
			get { return m_sample; }
			set { m_sample = value; }
		}

		#endregion

		#endregion

		#region Overrides of EnumerableCalculationBase<double>

		/// <summary>
		/// Values are already known to be non-null and non-empty; this only checks whether there
		/// are enough of them for the chosen form.
		/// </summary>
		protected override double Calculate( IEnumerable<double> values )
		{
			double result;

			// Retrieve the state of the Sample property
			bool sample = Sample;

			// Calculate the standard deviation
			if( StandardDeviationHelper.CanCalculate( values, sample ) )
			{
				// The Sample flag is read once into a local so the check and the calculation use
				// the same setting.
				result = values.StdDev( sample );
			}
			else
			{
				// Show an error if there are insufficient values
				Throw( TextResources.ErrMsg_InsufficientDataForSDCalc, true );
				// After reporting insufficient data a zero is returned, and the base class still
				// triggers Result with it.
				result = 0d;
			}

			return result;
		}

		#endregion
	}
}

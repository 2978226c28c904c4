using System;
using DALLETRA.Extensions;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Specialist
{
	/// <summary>
	/// An attribute that restricts the generic parameter called 'T' so that it is eligible if it describes a type that derives from <see cref="FeatureBase"/> and is marked with a custom attribute of type <see cref="FeatureAdaptableAttribute"/>.
	/// </summary>
	public class AdaptedFeatureGenericParameterConstraintsAttribute : ProgrammaticGenericParameterConstraintsAttribute
	{
		/// <summary>
		/// Initialises a new instance of the <see cref="AdaptedFeatureGenericParameterConstraintsAttribute"/> class.
		/// </summary>
		public AdaptedFeatureGenericParameterConstraintsAttribute()
			: base( "T" )
		{
		}

		#region Overrides of ProgrammaticGenericParameterConstraintsAttribute

		/// <summary>
		/// Checks for eligibility of the <paramref name="candidate"/>.
		/// </summary>
		/// <param name="candidate">The candidate type for the generic parameter.</param>
		/// <param name="genericParameterName">Name of the generic parameter.</param>
		/// <returns>
		/// 	<c>true</c> if eligible; otherwise <c>false</c>.
		/// </returns>
		protected override bool IsEligibleInternal( Type candidate, string genericParameterName )
		{
			// The default name is not needed to judge eligibility and is discarded.
			string defaultName;
			return HasFeatureAdaptableAttribute( candidate, out defaultName );
		}

		#endregion

		#region Internal static methods

		/// <summary>
		/// Determines whether the <paramref name="genericParameterType"/> has an attribute that describes the adapted feature.
		/// </summary>
		/// <param name="genericParameterType">The type instance to test.</param>
		/// <param name="defaultName">[out] The default name of the feature.</param>
		/// <returns>
		/// 	<c>true</c> if the feature adapter type has an attribute giving its 'adapted' feature type; otherwise <c>false</c>.
		/// </returns>
		internal static bool HasFeatureAdaptableAttribute( Type genericParameterType, out string defaultName )
		{
			// Inherited attributes count, so types derived from an adaptable feature also qualify.
			var attributes = genericParameterType.GetCustomAttributes<FeatureAdaptableAttribute>( true );
			bool result = (attributes.Length > 0);
			// With several attributes only the first one's name is used; with none the name is
			// null.
			defaultName = (result ? attributes[ 0 ].Name : null);
			return result;
		}

		#endregion
	}
}

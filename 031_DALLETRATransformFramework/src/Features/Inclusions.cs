using System;

namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// Execution leaves InterceptTypes unset, so consumers get null there rather than an empty
	/// array.
	/// </summary>
	public struct Inclusions
	{
		public Type[] DeterminantTypes { get; set; }
		public Type[] InterceptTypes { get; set; }

		/// <summary>
		/// Gates a plug only by the determinants that govern execution: the feature must be enabled
		/// and not aborted. No intercepts are applied.
		/// </summary>
		public static Inclusions Execution
		{
			get
			{
				// Each call builds a new instance and array, so a caller can change its copy
				// without affecting others.
				return new Inclusions
				{
					DeterminantTypes = new Type[] { typeof(FeatureEnabledDeterminant), typeof(AbortableNotAbortedDeterminant) }
				};
			}
		}
	}
}

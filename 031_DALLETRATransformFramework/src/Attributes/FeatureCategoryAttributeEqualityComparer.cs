using System;
using System.Collections.Generic;

namespace DALLETRA.TransformFramework.Attributes
{
	/// <summary>
	/// Defines an equality comparer which compares <see cref="FeatureCategoryAttribute"/>s by
	/// their category name.
	/// </summary>
	public sealed class FeatureCategoryAttributeEqualityComparer :
		EqualityComparer<FeatureCategoryAttribute>
	{
		/// <summary>
		/// Creates a new instance of the comparer.
		/// </summary>
		public FeatureCategoryAttributeEqualityComparer()
		{}

		/// <summary>
		/// Determines whether the two specified <see cref="FeatureCategoryAttribute"/>s have the
		/// same category name.
		/// </summary>
		/// <param name="x">The first <see cref="FeatureCategoryAttribute"/> to compare.</param>
		/// <param name="y">The second <see cref="FeatureCategoryAttribute"/> to compare.</param>
		/// <returns><b>true</b> if both are null or have equal category names; otherwise <b>false</b>.</returns>
		public override bool Equals(FeatureCategoryAttribute x, FeatureCategoryAttribute y)
		{
			// Two nulls compare equal and a single null compares unequal, which matches
			// GetHashCode returning 0 for null.
			if (x == null && y == null)
			{
				return true;
			}
			else if (x == null || y == null)
			{
				return false;
			}
			else
			{
				// Ordinal, case-sensitive string equality. A null CategoryName on x would throw
				// here.
				return x.CategoryName.Equals(y.CategoryName);
			}
		}

		/// <summary>
		/// Gets a hash code based on the category name.
		/// </summary>
		/// <param name="obj"> The <see cref="FeatureCategoryAttribute"/> instance to get a hash
		/// code for.</param>
		/// <returns>The hash code of the category name, or zero for <b>null</b>.</returns>
		public override int GetHashCode(FeatureCategoryAttribute obj)
		{
			if (obj != null)
			{
				// Must stay consistent with Equals: equal category names give equal hashes. A null
				// CategoryName would throw.
				return obj.CategoryName.GetHashCode();
			}

			return 0;
		}
	}
}

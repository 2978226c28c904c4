/*
 * Orders comparable values so nulls sort after all non-null values; two nulls compare equal.
 */
namespace DALLETRA.Events
{
	using System;
	using System.Collections.Generic;
	
	[Serializable]
	public class NullLastComparer<T> : IComparer<T> where T : IComparable
	{
		/// <summary>
		/// Compare. Nulls go last.
		/// </summary>
		public int Compare(T x, T y)
		{
			if ((x == null) && (y == null))
				return 0;

			// Null x sorts after any non-null y.
			if (x == null)
				return 1;

			if (y == null)
				return -1;

			return x.CompareTo(y);
		}
	}
}

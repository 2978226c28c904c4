/*
 * Serializable holder for a set's items array and its item comparer.
 */
using System.Collections.Generic;
using System;

namespace DALLETRA.Serialization
{
	[Serializable]
	public struct HashSetInfo<T>
	{
		public T[] Items;
		public IEqualityComparer<T> Comparer;
	}
}

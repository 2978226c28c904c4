/*
 * Serializable holder for a dictionary's key-value pairs and its key comparer.
 */
using System.Collections.Generic;
using System;

namespace DALLETRA.Serialization
{
	[Serializable]
	public struct DictionaryInfo<TKey, TValue>
	{
		public KeyValuePair<TKey, TValue>[] KeyValuePairs;
		public IEqualityComparer<TKey> Comparer;
	}
}

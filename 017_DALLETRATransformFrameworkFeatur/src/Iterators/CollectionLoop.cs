/*
 * Loops over the items of an incoming collection. The open loop base class drives the iteration,
 * and this override supplies the item array. It takes the items from any IEnumerable of T.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Iterators;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Iterators
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_CollectionLoop",
		DescriptionKey = "Description_CollectionLoop")]
	[GenericParameter("T", typeof(Resources.TextResources), "GPD_CollectionLoop_T")]
	public class CollectionLoop<T> : OpenCollectionLoop<IEnumerable<T>, T>
	{
		public CollectionLoop()
		{
		}

		public CollectionLoop(string name)
			: base(name)
		{
		}

		protected override T[] GetItems(IEnumerable<T> collection)
		{
			// ToArray takes a snapshot, so the loop works on a fixed array even if the source
			// changes later; a null collection makes Enumerable.ToArray throw
			// ArgumentNullException.
			return collection.ToArray();
		}
	}
}

using System;
using System.Linq;

using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// In terms of Enumerable, our input and output T's will be one and the same so we only need
	/// one set of generic parameters.
	/// </summary>
	[FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_EnumerableThenSortOn", DescriptionKey="Description_EnumerableThenSortOn")]
	[FeatureCategory(typeof(TextResources), "Category_Collections")]
	[FeatureConnectorDescription("In", typeof(TextResources), "FCD_EnumerableThenSortOn_In")]
	[Serializable]
	public class EnumerableThenSortOn<TIn, TOut> :
		EnumerableSortOnBase<IOrderedEnumerable<TIn>, TIn, TOut>
	{
		public EnumerableThenSortOn()
		{
		}

		public EnumerableThenSortOn(string name)
			:
			base(name)
		{
		}

		protected override System.Linq.IOrderedEnumerable<TIn> InvokeOperation(IOrderedEnumerable<TIn> list)
		{
			if (SortAscending)
			{
				// Only refines an existing ordering, so ties from the earlier sort are broken by
				// this key and not re-sorted.
				return list.ThenBy(i => InvokeFunction(i));
			}
			else
			{
				return list.ThenByDescending(i => InvokeFunction(i));
			}
		}
	}
}

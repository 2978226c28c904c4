/*
 * Builds a composite filter from a filter node's filter and adds it to a composite filter source.
 * AddCompositeFilterToCache takes an untyped node, finds the T of its FilterNodeViewModel<T> base
 * and invokes the generic AddCompositeFilter through reflection. The filter is cloned through
 * SerializationUtil with a callback that shows a failure message; a null clone adds nothing to the
 * source.
 */
using System;
using System.Reflection;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
	internal static class FilterNodeViewModelHelper
	{
		public static void AddCompositeFilterToCache(
			object filterNode,
			ICompositeFilterSource source,
			IMessageBoxHelper helper)
		{
			// The resulting array feeds MakeGenericMethod, which needs exactly one type argument
			// for AddCompositeFilter<T>.
			Type[] baseGenericArguments = filterNode
				.GetType()
				.GetBaseGenericArguments(typeof(FilterNodeViewModel<>));

			MethodInfo method = s_addCompositeFilterMethod
				.MakeGenericMethod(baseGenericArguments);

			method.Invoke(null, new object[] { filterNode, source, helper });
		}

		public static void AddCompositeFilter<T>(
			FilterNodeViewModel<T> filterNode,
			ICompositeFilterSource source,
			IMessageBoxHelper helper)
		{
			CompositeFilter compositeFilter = CreateCompositeFilter(filterNode, helper);

			if (compositeFilter != null)
			{
				source.Add(compositeFilter);
			}
		}

		private static CompositeFilter CreateCompositeFilter<T>(
			FilterNodeViewModel<T> filterNode,
			IMessageBoxHelper helper)
		{
			// A null node or a null filter gives null here, so no composite filter is created.
			object clone = filterNode == null ? null : Clone(filterNode.Filter, helper);

			return clone == null ? null :
				new CompositeFilter
				{
					Name = TextResources.DefaultCompositeFilterName,
					Filter = clone
				};
		}

		private static object Clone(object filter, IMessageBoxHelper helper)
		{
			return filter == null
				? null
				: SerializationUtil.Clone(filter,
					() => ShowFailedFilterCloneMessage(helper));
		}

		private static void ShowFailedFilterCloneMessage(IMessageBoxHelper helper)
		{
			helper.ShowFailedFilterCloneMessage(
				TextResources.MessageBox_Caption_FilterBuilder);
		}

		/// <summary>
		/// Looked up by name once when the type initialises; renaming AddCompositeFilter or making
		/// it non-public leaves this null.
		/// </summary>
		private static readonly MethodInfo s_addCompositeFilterMethod =
			typeof(FilterNodeViewModelHelper)
			.GetMethod("AddCompositeFilter", BindingFlags.Public | BindingFlags.Static);
	}
}

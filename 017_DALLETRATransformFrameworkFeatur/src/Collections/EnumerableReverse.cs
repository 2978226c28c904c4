using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// Represents a filter that reverses the items in an
	/// <c>IEnumerable&lt;T&gt;</c> in a flexible nonbreaking manner.
	/// </summary>
	[Feature(UserFacing = true, TemplateNameKey = "Template_EnumerableReverse", DescriptionKey = "Description_EnumerableReverse", ResourceType=typeof(TextResources))]
	[FeatureCategory(typeof(TextResources), "Category_Collections")]
	[Serializable]
	public class EnumerableReverse<T> : UnaryEnumerableBase<T>
	{
		#region EnumerableReverse() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		public EnumerableReverse()
		{ }

		#endregion

		#region EnumerableReverse() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		public EnumerableReverse(string name) : base(name)
		{ }

		#endregion

		#region InvokeUnary()

		/// <summary>
		/// Reverses the items in an enumerable collection.
		/// </summary>
		/// <param name="list">The input to the component.</param>
		/// <returns>The reversed collection.</returns>
		protected override T[] InvokeUnary(IEnumerable<T> list)
		{
			// The reverse is materialized into a new array, so later changes to the source do not
			// affect the output. A null input throws.
			return list.Reverse().ToArray();
		}

		#endregion
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Common.Attributes;
using DALLETRA.Filters;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// A feature that outputs the first member of an <see cref="IEnumerable{T}"/> data that passes an optional <see cref="IFilter{T}"/>.
	/// </summary>
	/// <typeparam name="T">The type of data to get.</typeparam>
	[Serializable]
	[Feature( ResourceType=typeof(TextResources), UserFacing=true, TemplateNameKey="Template_FirstOf", DescriptionKey="Description_FirstOf" )]
	[FeatureConnectorDescription( "In", typeof(TextResources), "FCD_FirstOf_In" )]
	[FeatureConnectorDescription( "Out", typeof(TextResources), "FCD_FirstOf_Out" )]
	public class FirstOf<T> : FirstOrLastOf<T>
	{
		#region Construction

		/// <summary>
		/// Initialises a new instance of the <see cref="FirstOf&lt;T&gt;"/> class.
		/// </summary>
		public FirstOf()
		{
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="FirstOf&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public FirstOf( string name )
			: base( name )
		{
		}

		#endregion

		#region Overrides of FirstOrLastOf<T>

		/// <summary>
		/// Returns an <see cref="Func{IEnumerable{T},T}"/> that will be used to get the required.
		/// </summary>
		/// <returns>An <see cref="Func{IEnumerable{T},T}"/> that will be used to get the required value.</returns>
		protected override Func<IEnumerable<T>, T> GetFunction()
		{
			// Safe from an empty-sequence exception because the base class only calls this with at
			// least one item.
			return i => i.First();
		}

		#endregion
	}
}

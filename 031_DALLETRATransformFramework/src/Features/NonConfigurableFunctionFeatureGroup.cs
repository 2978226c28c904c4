using System;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// Defines the public API for a leaf-level function feature group with fixed behaviour.
	/// </summary>
	/// <typeparam name="TIn">The input type.</typeparam>
	/// <typeparam name="TOut">The output type.</typeparam>
	[Serializable]
	public abstract class NonConfigurableFunctionFeatureGroup<TIn, TOut> : FunctionFeatureGroup<TIn, TOut>
	{
		protected NonConfigurableFunctionFeatureGroup() { }
		protected NonConfigurableFunctionFeatureGroup(string name) : base(name) { }

		/// <summary>
		/// Sealed so no subclass can make this group configurable again.
		/// </summary>
		public sealed override bool CanConfigure
		{
			get { return false; }
		}
	}
}

using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.LogicGates
{
	/// <summary>
	/// A feature that outputs a <see langword="true"/> only when its two inputs differ.
	/// </summary>
	[Serializable]
	[Feature( ResourceType=typeof(TextResources), UserFacing=true, TemplateNameKey="Template_Xor", DescriptionKey="Description_Xor" )]
	public class Xor : LogicGate
	{
		#region Construction

		/// <summary>
		/// Initialises a new unnamed instance of the <see cref="Xor"/> class.
		/// </summary>
		public Xor()
		{
		}

		/// <summary>
		/// Initialises a new named instance of the <see cref="Xor"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public Xor( string name )
			: base( name )
		{
		}

		#endregion

		#region Overrides of LogicGate

		protected override bool GetOutput( bool inputA, bool inputB )
		{
			// True only when exactly one input is true; for example true and true gives false.
			return inputA ^ inputB;
		}

		#endregion
	}
}

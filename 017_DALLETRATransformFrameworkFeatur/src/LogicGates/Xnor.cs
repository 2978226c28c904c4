using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.LogicGates
{
	/// <summary>
	/// A feature that outputs a <see langword="true"/> only when both inputs are the same.
	/// </summary>
	[Serializable]
	[Feature( ResourceType=typeof(TextResources), UserFacing=true, TemplateNameKey="Template_Xnor", DescriptionKey="Description_Xnor" )]
	public class Xnor : LogicGate
	{
		#region Construction

		/// <summary>
		/// Initialises a new unnamed instance of the <see cref="Xnor"/> class.
		/// </summary>
		public Xnor()
		{
		}

		/// <summary>
		/// Initialises a new named instance of the <see cref="Xnor"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public Xnor( string name )
			: base( name )
		{
		}

		#endregion

		#region Overrides of LogicGate

		protected override bool GetOutput( bool inputA, bool inputB )
		{
			// True for both false or both true; for example false and false gives true.
			return !(inputA ^ inputB);
		}

		#endregion
	}
}

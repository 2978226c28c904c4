using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.LogicGates
{
	/// <summary>
	/// A feature which watches two <c>Plug&lt;Boolean&gt;</c>s and triggers
	/// one <c>Socket&lt;Boolean&gt;</c> based on whether (A<c>nand</c>B) is true.
	/// </summary>
	[Feature( ResourceType = typeof( TextResources ), UserFacing = true, TemplateNameKey = "Template_Nand", DescriptionKey = "Description_Nand" )]
	[Serializable]
	public class Nand : LogicGate
	{
		#region Constructors (2)

		/// <summary>
		/// Initializes a new instance of the <see cref="Nand"/> class.
		/// </summary>
		public Nand()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="Nand"/> class.
		/// </summary>
		/// <param name="name">
		/// A <see cref="String"/> containing the name of this instance.
		/// </param>
		public Nand( String name )
			: base( name )
		{ }
		#endregion Constructors 

		#region Methods (1)

		/// <summary>
		/// Gets the output socket's value given the two input connectors' values.
		/// </summary>
		/// <param name="inputA">The value of input A</param>
		/// <param name="inputB">The value of input B</param>
		/// <returns>Output value.</returns>
		protected override bool GetOutput( Boolean inputA, Boolean inputB )
		{
			// Output is false only when both inputs are true; for example, true and false gives
			// true.
			return !inputA || !inputB;
		}

		#endregion Methods 
	}
}

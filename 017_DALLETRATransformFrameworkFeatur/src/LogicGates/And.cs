using System;
using DALLETRA.Common.Attributes;
using DALLETRA.MathExpressions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.LogicGates
{
	/// <summary>
	/// Represents an And gate.
	/// </summary>
	[Serializable]
	[Feature(UserFacing = true,
		TemplateNameKey = "Template_And",
		DescriptionKey = "Description_And",
		ResourceType = typeof(TextResources))]
	public class And : LogicGate
	{
		#region And() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		public And()
		{
		}

		#endregion

		#region And() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		public And(string name) : base(name)
		{
		}

		#endregion

		#region GetOutput()

		/// <summary>
		/// Gets the output to be driven by the gate.
		/// </summary>
		/// <param name="inputA">The bool input to the A side of the gate.</param>
		/// <param name="inputB">The bool input to the B side of the gate.</param>
		/// <returns>
		/// The boolean response of the gate.
		/// </returns>
		/// <remarks>
		/// Override this method to change the gate function of a LogicGate.
		/// </remarks>
		protected override bool GetOutput(bool inputA, bool inputB)
		{
			// Short-circuit AND: the output is true only when both inputs are true.
			return inputA && inputB;
		}

		#endregion
	}
}

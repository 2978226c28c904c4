using System;

namespace DALLETRA.Serialization
{
	/// <summary>
	/// This is a mutable struct, so changes made to a copy do not reach the original.
	/// </summary>
	internal struct RegistrationResult
	{
		public Type Type;
		public bool Registered;
	}
}

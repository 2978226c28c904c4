using System;

namespace DALLETRA.TransformFramework.Features
{
	public struct Inclusions
	{
		public Type[] DeterminantTypes { get; set; }
		public Type[] InterceptTypes { get; set; }
	}
}

using System;

namespace DALLETRA.TransformFramework.Features.Transforms
{
	/// <summary>
	/// A square tri-diagonal matrix of size n: A holds the sub-diagonal (A[0] unused), B the
	/// diagonal and C the super-diagonal (C[n - 1] unused). Row i reads
	/// A[i] x[i - 1] + B[i] x[i] + C[i] x[i + 1] = d[i].
	/// </summary>
	[Serializable]
	public class TriDiagonalMatrix
	{
		public double[] A;
		public double[] B;
		public double[] C;

		public TriDiagonalMatrix( int n )
		{
			A = new double[ n ];
			B = new double[ n ];
			C = new double[ n ];
		}

		/// <summary>
		/// Solves the system for the right-hand side d with the Thomas algorithm (forward
		/// elimination, then back substitution); the matrix itself is left unchanged.
		/// </summary>
		public double[] Solve( double[] d )
		{
			int n = B.Length;
			double[] cPrime = new double[ n ];
			double[] dPrime = new double[ n ];
			double[] x = new double[ n ];

			cPrime[ 0 ] = C[ 0 ] / B[ 0 ];
			dPrime[ 0 ] = d[ 0 ] / B[ 0 ];

			for( int i = 1; i < n; i++ )
			{
				double m = B[ i ] - A[ i ] * cPrime[ i - 1 ];
				cPrime[ i ] = C[ i ] / m;
				dPrime[ i ] = (d[ i ] - A[ i ] * dPrime[ i - 1 ]) / m;
			}

			x[ n - 1 ] = dPrime[ n - 1 ];
			for( int i = n - 2; i >= 0; i-- )
			{
				x[ i ] = dPrime[ i ] - cPrime[ i ] * x[ i + 1 ];
			}

			return x;
		}
	}
}

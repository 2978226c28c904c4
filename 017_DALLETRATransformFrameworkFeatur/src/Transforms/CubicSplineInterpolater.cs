using System;

namespace DALLETRA.TransformFramework.Features.Transforms
{
	/// <summary>
	/// Calculates the cubic spline fit to the given data values and will calculate the interpolated value for a given x value
	/// 
	/// Based on "A simple algorithm for  Cubic Spline Interpolation" by Akima & Corbin.
	/// 
	/// Formulae numbers correspond to those given in the above document.
	/// </summary>
	[Serializable]
	public class CubicSplineInterpolater : IInterpolater
	{
		#region IInterpolater Members

		#region methods

		/// <summary>
		/// Generates the cubic spline fit for the given data points and evaluates the spline for the corresponding toFit points.
		/// </summary>
		/// <param name="knotXs">Knot x axis values.</param>
		/// <param name="knotYs">Knot y axis values</param>
		/// <param name="toFitXs">X axis values for which to calculate the interpolated y axis values.</param>
		/// <returns>Y axis values for the  interpolated points.</returns>
		public double[] FitAndEvaluate( double[] knotXs, double[] knotYs, double[] toFitXs )
		{
			// Evaluate uses the coefficients and knots from this fit, so the two calls must stay
			// in this order.
			Fit( knotXs, knotYs );
			return Evaluate( toFitXs );
		}

		/// <summary>
		/// Calculates the fit to the given data points.
		/// </summary>
		/// <param name="knotXs">X axis values of given data</param>
		/// <param name="knotYs">Y axis values of given data</param>
		public void Fit( double[] knotXs, double[] knotYs )
		{
			// The arrays are kept by reference; changing them afterwards changes later
			// evaluations.
			m_origKnotXs = knotXs;
			m_origKnotYs = knotYs;
			// At least two knots are needed, and x values must rise strictly or a zero difference
			// divides by zero.
			int n = knotXs.Length;

			TriDiagonalMatrix eq = new TriDiagonalMatrix( n );
			double[] r = new double[ n ];

			double xDiff = knotXs[ 1 ] - knotXs[ 0 ];
			// The end rows set a natural spline condition with zero second derivative at the first
			// and last knots.
			eq.C[ 0 ] = 1 / xDiff;
			eq.B[ 0 ] = 2 * eq.C[ 0 ];
			r[ 0 ] = 3 * (knotYs[ 1 ] - knotYs[ 0 ]) / (xDiff * xDiff);

			for( int i = 1; i < (n - 1); i++ )
			{
				xDiff = knotXs[ i ] - knotXs[ i - 1 ];
				double xDiffNext = knotXs[ i + 1 ] - knotXs[ i ];
				eq.A[ i ] = 1 / xDiff;
				eq.C[ i ] = 1 / xDiffNext;
				eq.B[ i ] = 2 * (eq.A[ i ] + eq.C[ i ]);
				double yDiff = knotYs[ i ] - knotYs[ i - 1 ];
				double yDiffNext = knotYs[ i + 1 ] - knotYs[ i ];
				// Each interior row balances slopes of the two adjacent intervals; with unit
				// spacing and y 0, 1, 4 the right side is 3 × (1 + 3) = 12.
				r[ i ] = 3 * (yDiff / (xDiff * xDiff) + yDiffNext / (xDiffNext * xDiffNext));
			}
			xDiff = knotXs[ n - 1 ] - knotXs[ n - 2 ];
			double yDiff1 = knotYs[ n - 1 ] - knotYs[ n - 2 ];
			eq.A[ n - 1 ] = 1 / xDiff;
			eq.B[ n - 1 ] = 2 * eq.A[ n - 1 ];
			r[ n - 1 ] = 3 * (yDiff1 / (xDiff * xDiff));

			// Solving this matrix equation is the most compute intensive part of this feature.
			// Have considered replacing with a SparseMatrixSolver but this was not much faster.
			// Solved quickly for 2,000 members using a Dense Matrix. Assuming that a TriDiagonal Matrix
			// will scale linearly then 100,000 members should be OK.
			double[] k = eq.Solve( r );

			// There is one coefficient pair per interval, so n knots give n − 1 entries.
			m_a = new double[ n - 1 ];
			m_b = new double[ n - 1 ];

			for( int i = 1; i < n; i++ )
			{
				xDiff = knotXs[ i ] - knotXs[ i - 1 ];
				double yDiff = knotYs[ i ] - knotYs[ i - 1 ];
				m_a[ i - 1 ] = k[ i - 1 ] * xDiff - yDiff; //formula(6)
				m_b[ i - 1 ] = -k[ i ] * xDiff + yDiff; //formula(7)
			}
		}

		/// <summary>
		/// Evaluates the fit for the x axis point given in "toFitX"
		/// </summary>
		/// <param name="toFitX">X axis value on which to interpolate.</param>
		/// <returns>Interpolated Y axis value.</returns>
		public double Evaluate( double toFitX )
		{
			// A single point starts its search from the first interval each time.
			int lastIndex = 0;
			return Evaluate( toFitX, ref lastIndex );
		}


		/// <summary>
		/// Evaluates the fit for the given set of x axis values.
		/// </summary>
		/// <param name="toFitXs">X axis values on which to interpolate.</param>
		/// <returns>Interpolated Y axis values.</returns>
		public double[] Evaluate( double[] toFitXs )
		{
			int n = toFitXs.Length;
			double[] result = new double[ n ];
			// The index is shared across the loop, so inputs sorted ascending are found in one
			// forward pass; unsorted inputs may use a later interval.
			int lastIndex = 0;
			for( int i = 0; i < n; i++ )
			{
				result[ i ] = Evaluate( toFitXs[ i ], ref lastIndex );
			}

			return result;
		}

		double Evaluate( double x, ref int lastIndex )
		{
			FindNextXIndex( x, ref lastIndex );
			// t is the position within the interval, 0 at its left knot and 1 at its right; values
			// outside the knot range extrapolate the end interval.
			var t = (x - m_origKnotXs[ lastIndex ]) / (m_origKnotXs[ lastIndex + 1 ] - m_origKnotXs[ lastIndex ]);
			//formula(5)
			return (1 - t) * m_origKnotYs[ lastIndex ] + t * m_origKnotYs[ lastIndex + 1 ] + t * (1 - t) * (m_a[ lastIndex ] * (1 - t) + m_b[ lastIndex ] * t);
		}

		#endregion

		#region data

		/// <summary>
		/// Coefficients in forumla(5)
		/// </summary>
		double[] m_a;

		/// <summary>
		/// Coefficients in forumla(5)
		/// </summary>
		double[] m_b;

		double[] m_origKnotXs;

		double[] m_origKnotYs;

		#endregion

		#endregion

		private void FindNextXIndex( double x, ref int index )
		{
			// The index only moves forward and stops at the last interval, so it never reads
			// beyond the final knot.
			while( (index < (m_origKnotXs.Length - 2)) && x > m_origKnotXs[ index + 1 ] )
			{
				index += 1;
			}
		}
	}
}

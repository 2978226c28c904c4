using System;

namespace DALLETRA.TransformFramework.Features.Transforms
{
	/// <summary>
	/// Provides linear interpolation over a set of knots in the XY plane.
	/// </summary>
	[Serializable]
	public class LinearInterpolater : IInterpolater
	{
		#region LinearInterpolater() (constructor)

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public LinearInterpolater()
		{ }

		#endregion

		#region Fit()

		/// <summary>
		/// Sets the list of x-y coordinates over which to interpolate.
		/// </summary>
		/// <param name="knotXs">
		/// The x-coordinates of the list of interpolation knots.
		/// </param>
		/// <param name="knotYs">
		/// The y-coordinates of the list of interpolation knots.
		/// </param>
		public void Fit(double[] knotXs, double[] knotYs)
		{
			// The arrays are stored by reference, so changing them later changes the results. At
			// least two knots are needed because the penultimate index is read. With one knot,
			// index -1 throws.
			m_knotXs = knotXs;
			m_knotYs = knotYs;
			// The end knots are cached so that extrapolation on the right does not index the
			// arrays on every call.
			m_lastKnotIndex = m_knotXs.Length - 1;
			m_ultimateKnotX = m_knotXs[m_lastKnotIndex];
			m_ultimateKnotY = m_knotYs[m_lastKnotIndex];
			m_penultimateKnotX = m_knotXs[m_lastKnotIndex - 1];
			m_penultimateKnotY = m_knotYs[m_lastKnotIndex - 1];
		}
		#endregion

		#region Evaluate(double)

		/// <summary>
		/// Evaluates the interpolation function at the specified point.
		/// </summary>
		/// <param name="toFitX">The x-coordinate where the interpolation
		/// should be evaluated.</param>
		/// <returns>The y-coordinate of the interpolation function at the specified x.</returns>
		public double Evaluate(double toFitX)
		{
			double result;
			// Points outside the knot range are extrapolated along the first or last segment. For
			// example, with knots (0,0),(1,2), x=-1 gives -2.
			if (toFitX < m_knotXs[0])
				result = Evaluate(toFitX, m_knotXs[0], m_knotYs[0], m_knotXs[1], m_knotYs[1]);
			else if (toFitX > m_ultimateKnotX)
				result = Evaluate(toFitX, m_penultimateKnotX, m_penultimateKnotY, m_ultimateKnotX, m_ultimateKnotY);
			else
				result = FindAndEvaluate(toFitX);
			return result;
		}

		#endregion

		#region FindAndEvaluate()

		/// <summary>
		/// Evaluates the interpolation function at the specified point, by finding
		/// the two points on either side of x, and interpolating between them.
		/// </summary>
		/// <param name="x">The x-coordinate where the interpolation
		/// should be evaluated.</param>
		/// <returns>The y-coordinate of the interpolation function at the specified x.</returns>
		/// <remarks>
		/// The <c>Fit</c> method must have been called prior to this method. If
		/// <c>Fit</c> has not been called, the result is undefined.
		/// </remarks>
		private double FindAndEvaluate(double x)
		{
			int index1, index2;
			FindKnotIndexes(x, out index1, out index2);
			return Evaluate(x, m_knotXs[index1], m_knotYs[index1],
					m_knotXs[index2], m_knotYs[index2]);
		}

		#endregion

		#region FindKnotIndexes()

		/// <summary>
		/// Finds the two knots on either side of x (and the knot indexes).
		/// </summary>
		/// <param name="x">The x-coordinate around which to find the two nearest
		/// knots.</param>
		/// <param name="index1">The index of the closest knot below x.</param>
		/// <param name="index2">The index of the closest knot above x.</param>
		/// <remarks>
		/// This method assumes x &gt;= m_knotXs[0] and x &lt;= m_ultimateKnotX. If this is
		/// not the case, then the results are undefined.
		/// </remarks>
		private void FindKnotIndexes(double x, out int index1, out int index2)
		{
			// The search starts at the penultimate knot so that index2 never goes past the last
			// knot. If x equals the last knot x, the last segment is used.
			index1 = m_lastKnotIndex - 1; // Required in case count is less than 3.
			for (int index = index1; index >= 0; index--)
			{
				// This is a linear scan downward, so the knot xs are assumed to be ascending.
				if (x >= m_knotXs[index])
				{
					index1 = index;
					break;
				}
			}
			index2 = index1 + 1;
		}

		#endregion

		#region Evaluate(double, double, double, double, double)

		/// <summary>
		/// Evaluates the linear interpolation function at the specified point.
		/// </summary>
		/// <param name="x">
		/// The x-coordinate at which to evaluate the linear interpolator.
		/// </param>
		/// <param name="x1">
		/// The x-coordinate of the first interpolation knot.
		/// </param>
		/// <param name="y1">
		/// The y-coordinate of the first interpolation knot.
		/// </param>
		/// <param name="x2">
		/// The x-coordinate of the second interpolation knot.
		/// </param>
		/// <param name="y2">
		/// The y-coordinate of the second interpolation knot.
		/// </param>
		/// <returns>
		/// The y-coordinate of the interpolation function at the specified x.
		/// </returns>
		/// <remarks>
		/// Unchecked precondition:
		/// x1 &lt; x2
		/// </remarks>
		private double Evaluate(double x, double x1, double y1, double x2, double y2)
		{
			// Example: x1=0,y1=10,x2=4,y2=30 at x=1 gives 10+20*1/4=15. Equal x1 and x2 divide by
			// zero and give NaN or infinity.
			return y1 + (y2 - y1) * (x - x1) / (x2 - x1);
		}

		#endregion

		#region Evaluate(double[])

		/// <summary>
		/// Evaluates the interpolation function at the specified x-coordinates.
		/// </summary>
		/// <param name="toFitXs">An array of x-coordinates where
		/// the interpolation should be evaluated.</param>
		/// <returns>An array of y-coordinates.</returns>
		public double[] Evaluate(double[] toFitXs)
		{
			// A null array throws here. An empty array returns an empty result.
			int count = toFitXs.Length;
			double[] y = new double[count];
			for (int index = 0; index < count; index++)
				y[index] = Evaluate(toFitXs[index]);
			return y;
		}
		#endregion

		#region Data members

		private double[] m_knotXs;
		private double m_ultimateKnotX;
		private double m_penultimateKnotX;
		private double[] m_knotYs;
		private double m_ultimateKnotY;
		private double m_penultimateKnotY;
		private int m_lastKnotIndex;
		#endregion
	}
}

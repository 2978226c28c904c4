namespace DALLETRA.ViewModel.Extensions
{
    using System;
    using System.Windows;

    /// <summary>
    /// Tolerance comparisons for WPF points, avoiding exact floating-point equality.
    /// </summary>
    internal static class PointExtensions
    {
        /// <summary>Gets a value representing the change in the X or Y coordinates that need to be within two points for a call to the Approximates method to return true.</summary>
        public static readonly double PointCoordinateDelta = 1E-06;

        /// <summary>
        /// Returns a value indicating whether the X and Y coordinates of the point and the other point differ by less then or equal to the PointCoordinateDelta constant value.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="other">The other point to compare.</param>
        /// <returns>
        /// A value indicating whether the X and Y coordinates of the specified point and the other point differ by less then or equal to the PointCoordinateDelta constant value.
        /// </returns>
        public static bool Approximates(this Point point, Point other)
        {
            // Uses the fixed tolerance 1E-06 on each axis.
            return Approximates(point, other, PointCoordinateDelta);
        }

        /// <summary>
        /// Returns a value indicating whether the X and Y coordinates of the point and the other point differ by less then or equal to the delta argument.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="other">The other point to compare.</param>
        /// <param name="delta">The change in the X or Y coordinates that need to be within two points for this method to return true.</param>
        /// <returns>
        /// A value indicating whether the X and Y coordinates of the specified point and the other point differ by less then or equal to the delta argument.
        /// </returns>
        public static bool Approximates(this Point point, Point other, double delta)
        {
            // Each axis is tested separately and inclusively, so the tolerance region is a square.
            // (0,0) and (1E-06,1E-06) match even though their distance is about 1.41E-06. A NaN
            // coordinate or a negative delta always gives false.
            return Math.Abs(point.X - other.X) <= delta && Math.Abs(point.Y - other.Y) <= delta;
        }
    }
}

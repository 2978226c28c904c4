namespace DALLETRA.Extensions
{
    using System;

    /// <summary>
    /// Provides double extension methods for angle conversion.
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>
        /// Converts an angle in radians to degrees.
        /// </summary>
        public static double ToDegrees(this double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        /// <summary>
        /// Converts an angle in degrees to radians.
        /// </summary>
        public static double ToRadians(this double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}

namespace DALLETRA.Extensions
{
    using System;

    /// <summary>
    /// Provides Array extension methods.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Gets the lower bound of every dimension of the array, in dimension order.
        /// </summary>
        public static int[] GetLowerBounds(this Array array)
        {
            var bounds = new int[array.Rank];
            for (int i = 0; i < bounds.Length; i++)
            {
                bounds[i] = array.GetLowerBound(i);
            }
            return bounds;
        }
    }
}

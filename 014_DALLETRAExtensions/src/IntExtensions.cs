namespace DALLETRA.Extensions
{
    using System;

    /// <summary>
    /// Provides int extension methods.
    /// </summary>
    public static class IntExtensions
    {
        /// <summary>
        /// Gets the factorial of a non-negative whole number, e.g. 5 gives 120.
        /// </summary>
        public static double Factorial(this int value)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value", "The factorial is only defined for non-negative numbers.");
            }
            double result = 1;
            for (int i = 2; i <= value; i++)
            {
                result *= i;
            }
            return result;
        }
    }
}

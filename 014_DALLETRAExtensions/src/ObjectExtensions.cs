namespace DALLETRA.Extensions
{
    using System;

    /// <summary>
    /// Provides object extension methods.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Determines if the value can be held by a variable of the given type. Null is of any type that accepts null.
        /// </summary>
        public static bool IsValueOfType(this object value, Type type)
        {
            if (value == null)
            {
                return type.IsNullable();
            }
            return type.IsInstanceOfType(value);
        }

        /// <summary>
        /// Determines if the value can be held by a variable of type T. Null is of any type that accepts null.
        /// </summary>
        public static bool IsValueOfType<T>(this object value)
        {
            return IsValueOfType(value, typeof(T));
        }
    }
}

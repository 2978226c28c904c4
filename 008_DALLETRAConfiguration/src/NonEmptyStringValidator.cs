using System;

namespace DALLETRA.Configuration
{
    /// <summary>
    ///   A <see cref="IValidator"/> that allows any object that is a non-empty <see cref="String"/>.
    /// </summary>
    public class NonEmptyStringValidator : IValidator
    {
        /// <summary>
        ///   Determines whether the object is valid.
        /// </summary>
        /// <param name="value"> The object to validate. </param>
        /// <returns> True if the object is a <see cref="String"/> and is not empty, false otherwise. </returns>
        public virtual bool IsValid(object value)
        {
            // The type test comes first, so null and non-string values are rejected before the
            // cast, and the cast itself never fails.
            return value is string && !String.IsNullOrEmpty((string)value);
        }
    }
}

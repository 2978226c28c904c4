namespace DALLETRA.Configuration
{
    /// <summary>
    ///   A <see cref="IValidator"/> that allows any object that is not null.
    /// </summary>
    public class NonNullValidator : IValidator
    {
        /// <summary>
        ///   Determines whether the object is valid.
        /// </summary>
        /// <param name="value"> The object to validate. </param>
        /// <returns> True if the object is not null, false otherwise. </returns>
        public virtual bool IsValid(object value)
        {
            // Any non-null value passes, including empty strings and default values such as zero.
            return value != null;
        }
    }
}

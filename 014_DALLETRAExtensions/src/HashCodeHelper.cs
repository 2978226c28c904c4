namespace DALLETRA.Extensions
{
    /// <summary>
    /// Combines the hash codes of several values into one.
    /// </summary>
    public static class HashCodeHelper
    {
        /// <summary>
        /// Gets a hash code made from the hash codes of all the supplied values, in order. Null values count as 0.
        /// </summary>
        public static int GetHashCode(params object[] values)
        {
            unchecked
            {
                int hash = 17;
                if (values != null)
                {
                    foreach (var value in values)
                    {
                        hash = (hash * 31) + (value == null ? 0 : value.GetHashCode());
                    }
                }
                return hash;
            }
        }
    }
}

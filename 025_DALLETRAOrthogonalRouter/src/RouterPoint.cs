namespace DALLETRA.OrthogonalRouter
{
    /// <summary>
    /// A simple data structure representing a point in 2D space.
    /// </summary>
    internal struct RouterPoint
    {
        /// <summary>
        /// Mutable public fields; being a struct, assignment copies both coordinates.
        /// </summary>
        public int X, Y;
    }
}

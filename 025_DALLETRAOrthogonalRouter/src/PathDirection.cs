namespace DALLETRA.OrthogonalRouter
{
    /// <summary>
    /// Enumeration of all possible directions when walking a path.
    /// </summary>
    internal enum PathDirection
    {
        /// <summary>
        /// Being zero, Ahead is the default for an unset direction.
        /// </summary>
        Ahead = 0,
        Left = 1,
        Right = 2
    }
}

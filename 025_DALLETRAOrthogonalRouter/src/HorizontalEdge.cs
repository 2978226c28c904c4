namespace DALLETRA.OrthogonalRouter
{
    /// <summary>
    /// A horizontal edge.
    /// </summary>
    internal struct HorizontalEdge
    {
        /// <summary>
        /// Horizontal segment at one Y; nothing here orders X1 and X2.
        /// </summary>
        public int X1, X2, Y;
    }
}

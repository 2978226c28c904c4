namespace DALLETRA.ViewModel.Extensions
{
    using System.Windows;


    internal static class RectExtensions
    {
        /// <returns>
        /// The point at the centre of a rectangle.
        /// </returns>
        /// <param name="rect">
        /// The rectangle to use.
        /// </param>
        public static Point GetCentre(this Rect rect)
        {
            // For Rect.Empty, Left is infinite and Width negative-infinite, so the centre is NaN.
            return new Point(
                rect.Left + rect.Width / 2.0,
                rect.Top + rect.Height / 2.0);
        }


        /// <returns>
        /// A point to be used as the TopLeft of a rectangle that has this rectangle's
        /// width and height, and is offset so its centre point is aligned with that of
        /// the other rectangle.
        /// </returns>
        /// <param name="rect">
        /// The rectangle to use.
        /// </param>
        /// <param name="other">
        /// The rectangle to use as the other rectangle.
        /// </param>
        /// <remarks>
        /// The leftmost reference point is the TopLeft of this rectangle shifted to
        /// align the centre points. This is then used as the TopLeft of the rectangle
        /// that is returned.
        /// </remarks>
        public static Point GetTopLeftForAlignedCentres(this Rect rect, Rect other)
        {
            var centre = rect.GetCentre();
            var otherCentre = other.GetCentre();
            var ptTopLeft = rect.TopLeft;
            // Point is a struct, so this moves a copy and leaves rect unchanged. For example, with
            // rect at (0,0) size 10x10 and other at (20,20) size 30x30, the centres are (5,5) and
            // (35,35), giving (30,30).
            ptTopLeft.Offset(otherCentre.X - centre.X, otherCentre.Y - centre.Y);
            return ptTopLeft;
        }
    }
}

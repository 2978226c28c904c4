/*
 * Two integer corner pairs; nothing here keeps them in order.
 */
namespace DALLETRA.OrthogonalRouter {
    internal struct RouterRect {
        public int X1 { get; set; }
        public int Y1 { get; set; }
        public int X2 { get; set; }
        public int Y2 { get; set; }
    }
}

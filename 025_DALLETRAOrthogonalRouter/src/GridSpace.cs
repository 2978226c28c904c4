/*
 * A rectangle of grid cells given by inclusive column and row indices, whose coordinate bounds are
 * looked up from the Grid on first use.
 */
using System.Windows;

namespace DALLETRA.OrthogonalRouter {
    internal struct GridSpace {
        private Grid m_grid;
        private Rect? m_bounds;

        public GridSpace(Grid grid, int left, int right, int top, int bottom)
            : this() {
            m_grid = grid;
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public int Left { get; private set; }
        public int Right { get; private set; }
        public int Top { get; private set; }
        public int Bottom { get; private set; }

        public Rect Bounds {
            get {
                // Being a struct, the cached bounds are stored only in the copy that read them;
                // other copies look them up again.
                if(m_bounds == null) {
                    m_bounds = m_grid.GetBounds(this);
                }

                return m_bounds.Value;
            }
        }

        public bool CanAccomodate(Size size) {
            Rect bounds = Bounds;
            return bounds.Width >= size.Width && bounds.Height >= size.Height;
        }
    }
}

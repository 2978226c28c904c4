/*
 * One rectangle of a Grid, addressed by column X and row Y, with an Empty flag that its owner
 * sets. Neighbour lookup and edge coordinates are read from the grid, and the bounds rectangle is
 * built once from those edges and reused.
 */
using System;
using System.Linq;
using System.Windows;

namespace DALLETRA.OrthogonalRouter {
    internal sealed class Cell {
        private Grid m_grid;
        private Rect? m_bounds;

        public Cell(Grid grid, int x, int y) {
            m_grid = grid;
            X = x;
            Y = y;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public bool Empty { get; set; }

        /// <summary>
        /// Returns the cell one step away, or null when the step leaves the grid; only the four
        /// single flags are handled, so None or a combination throws.
        /// </summary>
        public Cell GetNeighbour(CardinalDirection direction) {
            int x;
            int y;
            switch(direction) {
                case CardinalDirection.North:
                    x = X;
                    y = Y - 1;
                    break;
                case CardinalDirection.South:
                    x = X;
                    y = Y + 1;
                    break;
                case CardinalDirection.East:
                    x = X + 1;
                    y = Y;
                    break;
                case CardinalDirection.West:
                    x = X - 1;
                    y = Y;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }

            if(!IsInRange(x, m_grid.MaxX) || !IsInRange(y, m_grid.MaxY)) {
                return null;
            }

            return m_grid[x, y];
        }

        private bool IsInRange(int value, int max) {
            // Both limits are inclusive because MaxX and MaxY are the last valid indices, not
            // counts.
            return value >= 0 && value <= max;
        }

        public double Top { get { return m_grid.GetTop(this); } }
        public double Left { get { return m_grid.GetLeft(this); } }
        public double Bottom { get { return m_grid.GetBottom(this); } }
        public double Right { get { return m_grid.GetRight(this); } }

        public Rect Bounds {
            get {
                if(m_bounds == null) {
                    m_bounds = new Rect(new Point(Left, Top), new Point(Right, Bottom));
                }

                return m_bounds.Value;
            }
        }

        public bool IsContainedByAnyOf(Rect[] rects) {
            var cellBounds = Bounds;
            // A null array gives false; Rect.Contains(Rect) needs the whole cell inside one
            // obstacle, so a cell only partly overlapped is not counted as contained.
            return (rects != null) && rects.Any(r => r.Contains(cellBounds));
        }
    }
}

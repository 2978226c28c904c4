/*
 * Splits a plane into a rectangular grid of cells whose edges come from two coordinate arrays, so
 * n coordinates along an axis give n - 1 cells and cell (x, y) spans xCoords[x] to xCoords[x + 1]
 * and yCoords[y] to yCoords[y + 1]. After callers flag cells Empty, FindSpaces grows each empty
 * cell into rectangles of empty cells: once by fixing its vertical run and widening sideways, once
 * by fixing its horizontal run and growing up and down. The distinct rectangles come back as
 * GridSpace values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DALLETRA.OrthogonalRouter {
    internal sealed class Grid {
        private double[] m_xCoords;
        private double[] m_yCoords;
        private Cell[,] m_gridCells;

        public Grid(double[] xCoords, double[] yCoords) {
            m_xCoords = xCoords;
            m_yCoords = yCoords;

            CreateCells(xCoords, yCoords);
        }

        private void CreateCells(double[] xCoords, double[] yCoords) {
            // With 4 x coordinates and 3 y coordinates this builds 3 by 2 cells; an empty
            // coordinate array makes a dimension negative and the allocation throws.
            var gridCells = new Cell[xCoords.Length - 1, yCoords.Length - 1];
            for(int x = 0; x < xCoords.Length - 1; x++) {
                for(int y = 0; y < yCoords.Length - 1; y++) {
                    gridCells[x, y] = new Cell(this, x, y);
                }
            }
            m_gridCells = gridCells;
        }

        public Cell[] Cells {
            // Builds a new flat array on every read, with all cells of column 0 first, then column
            // 1, so callers looping over it should read it once.
            get { return m_gridCells.Cast<Cell>().ToArray(); }
        }

        public IEnumerable<Cell> GetRowCells(int row) {
            for(int x = 0; x <= MaxX; x++) {
                yield return this[x, row];
            }
        }

        public IEnumerable<Cell> GetColumnCells(int col) {
            for(int y = 0; y <= MaxY; y++) {
                yield return this[col, y];
            }
        }

        public Cell this[int x, int y] {
            get { return m_gridCells[x, y]; }
        }

        public int MaxX {
            // Index of the last column, two less than the number of x coordinates; -1 when there
            // are no cells.
            get { return m_xCoords.Length - 2; }
        }

        public int MaxY {
            get { return m_yCoords.Length - 2; }
        }

        public double GetTop(Cell cell) {
            return GetTop(cell.Y);
        }

        private double GetTop(int row) {
            return m_yCoords[row];
        }

        public double GetLeft(Cell cell) {
            return GetLeft(cell.X);
        }

        private double GetLeft(int col) {
            return m_xCoords[col];
        }

        public double GetBottom(Cell cell) {
            return GetBottom(cell.Y);
        }

        private double GetBottom(int row) {
            return m_yCoords[row + 1];
        }

        public double GetRight(Cell cell) {
            return GetRight(cell.X);
        }

        private double GetRight(int col) {
            return m_xCoords[col + 1];
        }

        public Rect GetBounds(GridSpace space) {
            var location = new Point(GetLeft(space.Left), GetTop(space.Top));
            var extent = new Point(GetRight(space.Right), GetBottom(space.Bottom));
            var bounds = new Rect(location, extent);
            return bounds;
        }

        public GridSpace[] FindSpaces() {
            // Two empty cells in the same space produce equal GridSpace values, and the set keeps
            // only one of them.
            var foundSpaces = new HashSet<GridSpace>();

            foreach(Cell cell in Cells.Where(c => c.Empty)) {
                foundSpaces.Add(GetGridSpaceFromHorizontalScan(cell));
                foundSpaces.Add(GetGridSpaceFromVerticalScan(cell));
            }

            return foundSpaces.ToArray();
        }

        /// <summary>
        /// Example: for cell (2, 1) with (2, 0) and (2, 2) empty, rows 0 to 2 are fixed; column 1
        /// being empty in rows 0 to 2 widens left to 1, and a blocked cell in column 0 stops it
        /// there.
        /// </summary>
        private GridSpace GetGridSpaceFromHorizontalScan(Cell cell) {
            // First establish the vertical range
            IEnumerable<Cell> verticalNeighbours = GetEmptyVerticalNeighbours(cell);
            // The list always holds the cell itself and is ordered by Y, so First and Last are its
            // top and bottom rows.
            int top = verticalNeighbours.First().Y;
            int bottom = verticalNeighbours.Last().Y;

            // Then find the horizontal ranges
            int left = GetGridSpaceLeft(cell, top, bottom);
            int right = GetGridSpaceRight(cell, top, bottom);

            return new GridSpace(this, left, right, top, bottom);
        }

        private int GetGridSpaceLeft(Cell cell, int top, int bottom) {
            return GetGridSpaceX(cell, top, bottom, c => c.GetNeighbour(CardinalDirection.West));
        }

        private int GetGridSpaceRight(Cell cell, int top, int bottom) {
            return GetGridSpaceX(cell, top, bottom, c => c.GetNeighbour(CardinalDirection.East));
        }

        private int GetGridSpaceX(Cell cell, int top, int bottom, Func<Cell, Cell> getNeighbour) {
            int ret = cell.X;
            Cell current = cell;
            Cell next;

            // Stops at the grid edge, where the neighbour is null, or at the first column with a
            // non-empty cell between top and bottom; ret keeps the last column that passed.
            while((next = getNeighbour(current)) != null) {
                if(!ColHasMatchingEmptyCells(next.X, top, bottom)) {
                    break;
                }

                ret = next.X;
                current = next;
            }

            return ret;
        }

        /// <summary>
        /// Mirror of the horizontal scan: the empty run through the cell's row fixes left and
        /// right, then whole rows between them are added up and down.
        /// </summary>
        private GridSpace GetGridSpaceFromVerticalScan(Cell cell) {
            IEnumerable<Cell> horizontalNeighbours = GetEmptyHorizontalNeighbours(cell);
            int left = horizontalNeighbours.First().X;
            int right = horizontalNeighbours.Last().X;

            int top = GetGridSpaceTop(cell, left, right);
            int bottom = GetGridSpaceBottom(cell, left, right);

            return new GridSpace(this, left, right, top, bottom);
        }

        private int GetGridSpaceTop(Cell cell, int left, int right) {
            return GetGridSpaceY(cell, left, right, c => c.GetNeighbour(CardinalDirection.North));
        }

        private int GetGridSpaceBottom(Cell cell, int left, int right) {
            return GetGridSpaceY(cell, left, right, c => c.GetNeighbour(CardinalDirection.South));
        }

        private int GetGridSpaceY(Cell cell, int left, int right, Func<Cell, Cell> getNeighbour) {
            int ret = cell.Y;
            Cell current = cell;
            Cell next;

            while((next = getNeighbour(current)) != null) {
                if(!RowHasMatchingEmptyCells(next.Y, left, right)) {
                    break;
                }

                ret = next.Y;
                current = next;
            }

            return ret;
        }

        private static IEnumerable<Cell> GetEmptyVerticalNeighbours(Cell cell) {
            var neighbours = new List<Cell>(GetEmptyNeighbours(cell, CardinalDirection.North));
            neighbours.AddRange(GetEmptyNeighbours(cell, CardinalDirection.South));
            neighbours.Add(cell);
            return neighbours.OrderBy(c => c.Y);
        }

        private static IEnumerable<Cell> GetEmptyHorizontalNeighbours(Cell cell) {
            var neighbours = new List<Cell>(GetEmptyNeighbours(cell, CardinalDirection.East));
            neighbours.AddRange(GetEmptyNeighbours(cell, CardinalDirection.West));
            neighbours.Add(cell);
            return neighbours.OrderBy(c => c.X);
        }

        private static IEnumerable<Cell> GetEmptyNeighbours(Cell cell, CardinalDirection direction) {
            Cell current = cell;
            Cell neighbour;

            // Walks outward lazily until the grid edge or the first non-empty cell; the starting
            // cell itself is not yielded.
            while((neighbour = current.GetNeighbour(direction)) != null && neighbour.Empty) {
                yield return neighbour;
                current = neighbour;
            }
        }

        private bool RowHasMatchingEmptyCells(int row, int left, int right) {
            // Reads the whole row and then filters it, so each check costs the grid's full width.
            IEnumerable<Cell> range = GetRowCells(row).Where(c => c.X >= left && c.X <= right);
            return range.All(c => c.Empty);
        }

        private bool ColHasMatchingEmptyCells(int col, int top, int bottom) {
            IEnumerable<Cell> range = GetColumnCells(col).Where(c => c.Y >= top && c.Y <= bottom);
            return range.All(c => c.Empty);
        }
    }
}

/*
 * Finds connection visuals that cross other visuals, checking in two directions. Unselected
 * connections are tested against the non-connection subjects, and subject connections are tested
 * against the other non-connection visuals. Each test turns a connection's shape points into
 * absolute positions and places each one in a 3-by-3 grid around the visual's bounds, grown by the
 * router's obstacle margin. Rules on the sequence of cells visited then decide. A visual that
 * hosts, or is, the connection's plug or socket may have the route end inside it.
 */
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Visuals;
using DALLETRA.OrthogonalRouter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;



namespace DALLETRA.ViewModel.Reference
{
    sealed class IntersectIdentifier
    {
        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public IntersectIdentifier()
        {
        }

        /// <summary>
        /// Subject connections are never tested against each other or against subject visuals. For
        /// example, selecting one box and one wire returns the unselected wires crossing the box,
        /// plus the selected wire if it crosses any unselected box.
        /// </summary>
        public ConnectionVisualViewModel[] GetIntersectingConnections(
            FrameworkVisualViewModel[] subjects,
            FrameworkVisualViewModel[] allFvvms
        )
        {
            IEnumerable<ConnectionVisualViewModel> subjectConnections =
                subjects.OfType<ConnectionVisualViewModel>();

            IEnumerable<FrameworkVisualViewModel> nonConnectionSubjects =
                subjects.Except(subjectConnections);

            IEnumerable<FrameworkVisualViewModel> otherFvvms =
                allFvvms.Except(subjects);

            IEnumerable<ConnectionVisualViewModel> otherConnections =
                otherFvvms.OfType<ConnectionVisualViewModel>();

            IEnumerable<FrameworkVisualViewModel> otherNonConnectionFvvms =
                otherFvvms.Except(otherConnections);

            IEnumerable<ConnectionVisualViewModel> intersectingConnections1 =
                GetIntersectingConnections(nonConnectionSubjects, otherConnections);

            
            // Union drops a connection found by both passes.
            return intersectingConnections1
                .Union(GetIntersectingConnections(otherNonConnectionFvvms, subjectConnections))
                .ToArray();
        }

        #region Implementation

        IEnumerable<ConnectionVisualViewModel> GetIntersectingConnections(
            IEnumerable<FrameworkVisualViewModel> fvvms,
            IEnumerable<ConnectionVisualViewModel> cvvms
        )
        {
            List<ConnectionVisualViewModel> results =
                new List<ConnectionVisualViewModel>();

            foreach (FrameworkVisualViewModel fvvm in fvvms)
            {
                results.AddRange(
                    GetIntersectingConnections(fvvm, cvvms)
                );
            }

            // Distinct drops a connection that more than one visual found.
            return results.Distinct().ToArray();
        }

        IEnumerable<ConnectionVisualViewModel> GetIntersectingConnections(
            FrameworkVisualViewModel fvvm,
            IEnumerable<ConnectionVisualViewModel> cvvms
        )
        {
            List<ConnectionVisualViewModel> results =
                new List<ConnectionVisualViewModel>();

            foreach (ConnectionVisualViewModel cvvm in cvvms.OfType<ConnectionVisualViewModel>())
            {
                if (Intersects(fvvm, cvvm))
                {
                    results.Add(cvvm);
                }
            }

            return results;
        }

        private bool Intersects(FrameworkVisualViewModel fvvm, ConnectionVisualViewModel cvvm)
        {
            double tlx = cvvm.TopLeft.X;
            double tly = cvvm.TopLeft.Y;

            // Shape points are relative to the connection's TopLeft. Point is a value type, so
            // Offset changes only the copy that is returned, not the stored points.
            Point[] points = cvvm.ShapePoints.Select(
                sp =>
                {
                    sp.Offset(tlx, tly);
                    return sp;
                }
            ).ToArray();

            bool connected = AreConnected(fvvm, cvvm);

            Rect bounds = fvvm.Bounds;
            // Inflating by the obstacle margin makes a route that only comes within that margin of
            // the visual count as entering its bounds.
            bounds.Inflate(s_margin, s_margin);

            // Cells are numbered row*3+col: cells 0 to 2 lie above the bounds, 3 to 5 level with
            // them and 6 to 8 below, and cell 4 is inside. At least one shape point is required.
            int lastCell = GetCellNumber(points[0], bounds);

            // A route that starts inside an unrelated visual intersects it; for a connected
            // visual, the starting point may lie inside.
            if (!connected && (lastCell == s_centralCell))
            {
                return true;
            }

            bool lastIsCorner = s_cornerCells.Contains(lastCell);

            for(int index = 1; index < points.Length; index++)
            {
                bool isLastIndex = index == (points.Length - 1);

                int cellNumber = GetCellNumber(points[index], bounds);

                // A point inside the bounds counts as a crossing, except the final point of a
                // route attached to this visual, where the route ends on it.
                if (cellNumber == s_centralCell)
                {
                    if (!connected || !isLastIndex)
                    {
                        return true;
                    }
                }

                bool isCorner = s_cornerCells.Contains(cellNumber);

                // Two consecutive edge (non-corner) cells that differ mean the segment went from
                // one side of the box to another; for example, cell 1 (above) to cell 7 (below)
                // passes through it. Steps into or out of a corner cell, and a step out of the
                // centre cell, are not counted.
                if (!lastIsCorner)
                {
                    if (!isCorner)
                    {
                        if (cellNumber != lastCell && lastCell != s_centralCell)
                        {
                            if (!connected || !isLastIndex)
                            {
                                return true;
                            }
                        }
                    }
                }

                lastIsCorner = isCorner;
                lastCell = cellNumber;
            }

            return false;
        }
        #endregion

        #region Static

        /// <summary>
        /// Compares the visual's model by reference with the plug, the socket and the hosts of
        /// each.
        /// </summary>
        static bool AreConnected(FrameworkVisualViewModel fvvm, ConnectionVisualViewModel cvvm)
        {
            Connection connection = cvvm.Connection;

            IPlug plug = connection.Plug;
            ISocket socket = connection.Socket;

            object obj = fvvm.Model;

            return (
                (obj == plug.Host) ||
                (obj == socket.Host) ||
                (obj == plug) ||
                (obj == socket)
            );
        }

        static int GetCellNumber(Point value, Rect bounds)
        {
            int col = GetRowCol(value.X, bounds.Left, bounds.Width);
            int row = GetRowCol(value.Y, bounds.Top, bounds.Height);

            return (3 * row) + col;
        }

        /// <summary>
        /// A value on or before the boundary gives 0, on or past the far edge gives 2, and
        /// otherwise 1. For example, with Left 10 and Width 20, X 5 gives 0, X 15 gives 1 and X 30
        /// gives 2.
        /// </summary>
        static int GetRowCol(double value, double boundary, double size)
        {
            if (value <= boundary)
            {
                return 0;
            }

            if (value >= boundary + size)
            {
                return 2;
            }

            return 1;
        }
        
		/// <summary>
		/// Cells 0, 2, 6 and 8 lie diagonally outside the bounds.
		/// </summary>
		static readonly int[] s_cornerCells =
        {
            (3 * 0) + 0,
            (3 * 0) + 2,
            (3 * 2) + 0,
            (3 * 2) + 2,
        };

        static readonly int s_centralCell =
			(3 * 1) + 1;


        static readonly double s_margin = RouteMaker.ObstacleMargin;

        #endregion
    }
}

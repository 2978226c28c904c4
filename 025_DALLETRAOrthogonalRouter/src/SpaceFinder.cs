/*
 * Finds where to put a rectangle of a given size so it lies in free space among obstacle
 * rectangles, preferably beside a given point. Size and obstacles are grown by a margin, the
 * obstacle edges plus an enclosing arena become a Grid, and each empty space large enough gives
 * one candidate clamped inside it. Candidates covering the point are dropped and the rest are
 * ranked by weighted distance plus a penalty for lying on the wrong side; with no candidate left
 * the rectangle goes just outside the arena.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DALLETRA.OrthogonalRouter {
    /// <summary>
    /// Which side of the given point the placed rectangle should lie on.
    /// </summary>
    public enum Adjacency {
        ToLeft,
        ToRight,
        Above,
        Below
    }

    public class SpaceFinder {
        public SpaceFinder() {
        }

        /// <summary>
        /// Added on every side of both the size and each obstacle, then taken back off the returned
        /// point.
        /// </summary>
        public double ObstacleMargin { get; set; }

        private int m_distanceTariff;
        /// <summary>
        /// Weight per unit of centre distance when ranking candidates; negative values throw.
        /// </summary>
        public int DistanceTariff {
            get { return m_distanceTariff; }
            set {
                if(value < 0) {
                    throw new ArgumentOutOfRangeException();
                }
                m_distanceTariff = value;
            }
        }

        private int m_satisfiesAdjacencyRequirementTariff;
        /// <summary>
        /// Flat penalty added to a candidate that lies on the wrong side of the point; negative
        /// values throw.
        /// </summary>
        public int SatisfiesAdjacencyRequirementTariff {
            get { return m_satisfiesAdjacencyRequirementTariff; }
            set {
                if(value < 0) {
                    throw new ArgumentOutOfRangeException();
                }
                m_satisfiesAdjacencyRequirementTariff = value;
            }
        }

        public Point Locate(Size size, Rect[] obstacles) {
            return Locate(size, new Point(0, 0), Adjacency.ToRight, obstacles);
        }

        public Point Locate(Size size, Point nearTo, Adjacency adjacency, Rect[] obstacles) {
            // Obstacles are grown in place, so the caller's array holds the inflated rectangles
            // after this call.
            Inflate(ref size, obstacles);

            Rect arena = CreateArena(size, obstacles);
            var allRelevantRects = obstacles.Concat(new[] {arena});
            double[] xCoords = GetSortedUniqueXCoordinates(allRelevantRects);
            double[] yCoords = GetSortedUniqueYCoordinates(allRelevantRects);

            var grid = new Grid(xCoords, yCoords);
            FlagUnobstructedCells(grid, obstacles);

            GridSpace[] spaces = grid.FindSpaces();

            Point location = Locate(size, nearTo, adjacency, spaces, arena);

            double inflateAmount = ObstacleMargin;
            // The search placed the inflated size, whose top-left sits one margin above and left
            // of the real rectangle; with margin 5 a spot at (20, 30) is returned as (25, 35).
            var inflatedLocation = new Point(location.X + inflateAmount, location.Y + inflateAmount);

            return inflatedLocation;
        }

        private void Inflate(ref Size size, Rect[] obstacles) {
            // Inflate the target size by the obstacle margin
            var inflatedBounds = new Rect(size);
            double margin = ObstacleMargin;
            // Rect.Inflate moves each side out by the margin, so a 100 by 50 size becomes 110 by
            // 60 with margin 5.
            inflatedBounds.Inflate(margin, margin);
            size = inflatedBounds.Size;

            // Inflate the obstacles by the obstacle margin
            for(int i = 0; i < obstacles.Length; i++) {
                obstacles[i].Inflate(margin, margin);
            }
        }

        /// <summary>
        /// Left and top are pulled back to 0 when every obstacle lies beyond it, and right and
        /// bottom reach one target size past the farthest obstacle edges: obstacles spanning x 10
        /// to 50 with a target width of 20 give x 0 to 70. With no obstacles the arena is a
        /// zero-sized rectangle at the origin, no space is found and the fallback places the target
        /// there.
        /// </summary>
        private static Rect CreateArena(Size size, Rect[] obstacles) {
            double left;
            double top;
            double right;
            double bottom;

            if(obstacles != null && obstacles.Any()) {
                left = obstacles.Min(r => r.X);
                if(left > 0) {
                    left = 0;
                }

                top = obstacles.Min(r => r.Y);
                if(top > 0) {
                    top = 0;
                }

                right = obstacles.Max(r => r.X + r.Width) + size.Width;
                bottom = obstacles.Max(r => r.Y + r.Height) + size.Height;
            } else {
                left = 0;
                top = 0;
                right = 0;
                bottom = 0;
            }

            return new Rect(left, top, right - left, bottom - top);
        }

        private static double[] GetSortedUniqueXCoordinates(IEnumerable<Rect> rects) {
            return rects.Select(r => r.Left).Concat(rects.Select(r => r.Right)).Distinct().OrderBy(d => d).ToArray();
        }

        private static double[] GetSortedUniqueYCoordinates(IEnumerable<Rect> rects) {
            return rects.Select(r => r.Top).Concat(rects.Select(r => r.Bottom)).Distinct().OrderBy(d => d).ToArray();
        }

        private static void FlagUnobstructedCells(Grid grid, Rect[] obstacles) {
            foreach(Cell cell in grid.Cells) {
                // A cell is empty only when no inflated obstacle wholly contains it.
                cell.Empty = !cell.IsContainedByAnyOf(obstacles);
            }
        }

        private Point Locate(Size size, Point nearTo, Adjacency adjacency, GridSpace[] spaces, Rect arena) {
            // Only spaces at least as wide and as tall as the inflated size are tried.
            GridSpace[] locateSpaces = spaces.Where(s => s.CanAccomodate(size)).ToArray();
            bool anyLocateSpaces = locateSpaces.Any();
            Point? location = null;

            if(anyLocateSpaces) {
                LocateResult result = Locate(size, nearTo, adjacency, locateSpaces);
                if(!result.OccludesTarget) {
                    location = result.Point;
                }
            }

            // Sideways requests put the top-left at the arena's top-right corner, others at x 0
            // under the arena's bottom; both lie beyond every obstacle.
            if(!anyLocateSpaces || location == null) {
                // We didn't find any valid locations so we force it to use the default (off the diagram)
                if(adjacency == Adjacency.ToRight || adjacency == Adjacency.ToLeft) {
                    location = new Point(arena.Right, arena.Top);
                } else {
                    location = new Point(0, arena.Bottom);
                }
            }

            return location.Value;
        }

        private LocateResult Locate(Size size, Point nearTo, Adjacency adjacency, GridSpace[] candidates) {
            // Each space yields one placement; if every one covers the point, the result is
            // flagged so the caller falls back to the arena edge.
            LocateResult[] validResults = candidates.Select(s => Locate(size, nearTo, adjacency, s)).Where(r => !r.OccludesTarget).ToArray();

            LocateResult result;
            if(validResults.Any()) {
                result = GetBestResult(validResults);
            } else {
                result = new LocateResult { OccludesTarget = true };
            }

            return result;
        }

        private static LocateResult Locate(Size size, Point nearTo, Adjacency adjacency, GridSpace space) {
            double left;
            double top;
            GetCandidateLocation(size, nearTo, adjacency, out left, out top);
            // The ideal spot beside the point is computed first, then shifted just enough to lie
            // inside the space.
            AdjustToBounds(size, space.Bounds, ref left, ref top);

            var candidatePoint = new Point(left, top);
            var target = new Rect(candidatePoint, size);

            bool satisfiesAdjacencyRequirement = SatisfiesAdjacencyRequirement(target, nearTo, adjacency);

            var targetCenter = new Point(candidatePoint.X + (size.Width / 2), candidatePoint.Y + (size.Height / 2));
            double dx = targetCenter.X - nearTo.X;
            double dy = targetCenter.Y - nearTo.Y;
            double distance = Math.Sqrt((dx * dx) + (dy * dy));

            // Strict comparisons mean a point exactly on an edge is not covered, so a ToRight spot
            // whose left edge is at the point still counts.
            return new LocateResult(candidatePoint, nearTo.X > target.Left && nearTo.X < target.Right && nearTo.Y > target.Top && nearTo.Y < target.Bottom, satisfiesAdjacencyRequirement, distance);
        }

        /// <summary>
        /// For nearTo (100, 50) and size 40 by 20, ToRight gives left 100 and top 40; Above gives
        /// left 80 and top 30.
        /// </summary>
        private static void GetCandidateLocation(Size size, Point nearTo, Adjacency adjacency, out double left, out double top) {
            switch(adjacency) {
                case Adjacency.ToLeft:
                    left = nearTo.X - size.Width;
                    top = nearTo.Y - (size.Height / 2);
                    break;
                case Adjacency.ToRight:
                    left = nearTo.X;
                    top = nearTo.Y - (size.Height / 2);
                    break;
                case Adjacency.Above:
                    left = nearTo.X - (size.Width / 2);
                    top = nearTo.Y - size.Height;
                    break;
                case Adjacency.Below:
                default:
                    left = nearTo.X - (size.Width / 2);
                    top = nearTo.Y;
                    break;
            }
        }

        private static void AdjustToBounds(Size size, Rect bounds, ref double left, ref double top) {
            // Spaces were filtered to fit the size, so clamping one side suffices: in a space
            // spanning x 0 to 60, width 40 moves a left of 30 to 20.
            if(left < bounds.Left) {
                left = bounds.Left;
            } else if(left + size.Width > bounds.Right) {
                left = bounds.Right - size.Width;
            }

            if(top < bounds.Top) {
                top = bounds.Top;
            } else if(top + size.Height > bounds.Bottom) {
                top = bounds.Bottom - size.Height;
            }
        }

        private static bool SatisfiesAdjacencyRequirement(Rect target, Point nearTo, Adjacency adjacency) {
            switch(adjacency) {
                case Adjacency.ToLeft:
                    return target.Right <= nearTo.X;
                case Adjacency.ToRight:
                    return target.Left >= nearTo.X;
                case Adjacency.Above:
                    return target.Bottom <= nearTo.Y;
                case Adjacency.Below:
                default:
                    return target.Top >= nearTo.Y;
            }
        }

        private LocateResult GetBestResult(LocateResult[] results) {
            // Lowest score wins, and OrderBy is stable, so equal scores keep candidate order. With
            // DistanceTariff 1 and a penalty of 100, a wrong-side spot 30 away scores 130 and
            // loses to a right-side spot 80 away.
            var bestResults = results.Select(r => new {Result = r, Score = GetScore(r)}).OrderBy(a => a.Score).ToArray();
            return bestResults.First().Result;
        }

        private double GetScore(LocateResult result) {
            return (DistanceTariff * result.Distance) + (result.SatisfiesAdjacencyRequirement ? 0 : SatisfiesAdjacencyRequirementTariff);
        }
    }
}

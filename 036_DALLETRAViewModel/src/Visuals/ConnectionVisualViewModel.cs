/*
 * View model for a connection drawn as a polyline whose ShapePoints are relative to TopLeft. It
 * listens on the mediator for highlight messages from construction until OnDiscarding and records
 * an undoable action when the shape changes. Mouse hit-testing uses one rectangle per segment,
 * padded by an amount that scales inversely with zoom. Position, z order and shape are saved to
 * and restored from workspace properties tied to the nearest group shared by both connector hosts.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.UndoableActions;
using DALLETRA.ViewModel.Workspace;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DALLETRA.ViewModel.Visuals
{
    public class ConnectionVisualViewModel : FrameworkVisualViewModel
    {
        internal ConnectionVisualViewModel(
            Connection connection,
            IUndoableActionAdder adder,
            IMediator mediator)
            : base(connection, adder, mediator)
        {
            SetHitRectangleInflationFactor();

            // Two default points give Bounds and GetLineSegmentBoundingRectangles something to
            // work on before a real shape is assigned; GetLineSegmentBoundingRectangles needs at
            // least two points.
            this.m_shapePoints = new Point[] { new Point(), new Point() };

            // Every connection receives each highlight message, and HighlightConnection keeps only
            // those meant for its own connection.
            mediator.RegisterHandler<ConnectionHighlightState>(
                "HighlightConnection",
                this.HighlightConnection);
        }

        internal Connection Connection
        {
            get { return this.Model as Connection; }
        }

        public override bool CanBePositioned
        {
            get { return true; }
        }

        public bool TransmissionGuaranteed
        {
            get { return this.Connection.TransmissionGuaranteed; }
        }

        public Point[] ShapePoints
        {
            get
            {
                return m_shapePoints;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                // The old array is kept for the undo entry. An entry is added only when
                // SetProperty returns true and the points differ element by element, so assigning
                // an equal copy records nothing.
                var oldValue = m_shapePoints;

                if (this.SetProperty(ref m_shapePoints, value, () => this.ShapePoints))
                {
                    if (!PointArraysAreEqual(oldValue, value))
                    {
                        UndoableActionAdder.TryAddUndoableAction<ReshapeConnectionUndoableAction>(this, oldValue, this.Mediator);
                    }
                }
            }
        }

        private void HighlightConnection(ConnectionHighlightState state)
        {
            if (this.Connection == state.Connection)
            {
                this.IsHighlighted = state.Highlight;
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return m_isHighlighted;
            }
            set
            {
                this.SetProperty(ref m_isHighlighted, value, () => this.IsHighlighted);
            }
        }

        /// <summary>
        /// A null on either side counts as different.
        /// </summary>
        private static bool PointArraysAreEqual(Point[] points1, Point[] points2)
        {
            if (points1 == null || points2 == null)
            {
                return false;
            }

            return points1.SequenceEqual(points2);
        }

        public override Rect Bounds
        {
            get
            {
                // The box starts at the smallest X and the smallest Y among the points, shifted by
                // TopLeft. For example, points (10,5) and (40,5) with TopLeft (100,200) give a box
                // starting at (110,205). Its size comes from Size, not from the points.
                var points = this.ShapePoints;

                double minX = points.Select(
                    p => p.X).Min();

                double minY = points.Select(
                    p => p.Y).Min();

                var offset = this.TopLeft - default(Point);

                return new Rect(new Point(minX, minY) + offset, this.Size);
            }
        }

        protected override void OnZoomFactorChanged()
        {
            // The glyph sizes are computed from ZoomFactor, so their change notices have to be
            // raised here by hand.
            base.OnZoomFactorChanged();

            SetHitRectangleInflationFactor();
            this.OnPropertyChanged(() => this.DragGlyphPenThickness);
            this.OnPropertyChanged(() => this.DragGlyphRadius);
        }

        public double HitRectangleInflationFactor
        {
            get
            {
                return this.m_hitRectangleInflationFactor;
            }
            private set
            {
                this.SetProperty(ref this.m_hitRectangleInflationFactor, value, () => this.HitRectangleInflationFactor);
            }
        }

        private void SetHitRectangleInflationFactor()
        {
            // The padding is 2.5 divided by the zoom, with a floor of 1.25. Zoom 1 gives 2.5; zoom
            // 4 would give 0.625, which is raised to 1.25.
            double dotDragGlyphRadius = 2.5 / this.ZoomFactor;

            if (dotDragGlyphRadius < 1.25)
            {
                dotDragGlyphRadius = 1.25;
            }

            this.HitRectangleInflationFactor = dotDragGlyphRadius;
        }

        public double DragGlyphPenThickness
        {
            get
            {
                // Both glyph sizes shrink in model units as the zoom grows; at zoom 2 the pen
                // thickness is 0.5 and the radius is 2.
                return 1d / this.ZoomFactor;
            }
        }

        public double DragGlyphRadius
        {
            get
            {
                return 4d / this.ZoomFactor;
            }
        }

        public void UpdateMouseRelatedProperties(Point mousePosition)
        {
            // Point is a value type, so this shifts only the local copy, into the same coordinate
            // space as ShapePoints.
            var offset = this.TopLeft - default(Point);

            mousePosition.Offset(-offset.X, -offset.Y);

            var points = this.ShapePoints;

            var boundingRects = GetLineSegmentBoundingRectangles();

            // The first rectangle that contains the point wins, and i is the index of that
            // segment's start point. A segment whose two ends share the same X is vertical; any
            // other segment counts as horizontal.
            for (int i = 0; i < boundingRects.Length; ++i)
            {
                if (boundingRects[i].Contains(mousePosition))
                {
                    this.MousePositionPrePointIndex = i;

                    this.SegmentOrientation = ((points[i].X == points[i + 1].X)
                        ? ConnectionLineSegmentOrientation.Vertical
                        : ConnectionLineSegmentOrientation.Horizontal);

                    return;
                }
            }

            // When no segment is hit, the index is -1 and the orientation is None.
            this.MousePositionPrePointIndex = -1;

            this.SegmentOrientation = ConnectionLineSegmentOrientation.None;
        }

        public Rect[] GetLineSegmentBoundingRectangles()
        {
            // Works on a copy, so moving the end points doesn't touch ShapePoints.
            var points = this.ShapePoints.ToArray();

            int length = points.Length;

            var rects = new Rect[length - 1];

            double dotDragGlyphRadius = HitRectangleInflationFactor;

            var p = points[0];
            var q = points[1];

            // The first point moves toward its neighbour by the padding: along X if the X values
            // differ, otherwise along Y. If the two points coincide, it stays where it is.
            if (q.X > p.X)
            {
                points[0].X += dotDragGlyphRadius;
            }
            else if (q.X < p.X)
            {
                points[0].X -= dotDragGlyphRadius;
            }
            else if (q.Y > p.Y)
            {
                points[0].Y += dotDragGlyphRadius;
            }
            else if (q.Y < p.Y)
            {
                points[0].Y -= dotDragGlyphRadius;
            }

            // The last point is moved toward the point before it in the same way.
            p = points[length - 1];
            q = points[length - 2];

            if (q.X > p.X)
            {
                points[length - 1].X += dotDragGlyphRadius;
            }
            else if (q.X < p.X)
            {
                points[length - 1].X -= dotDragGlyphRadius;
            }
            else if (q.Y > p.Y)
            {
                points[length - 1].Y += dotDragGlyphRadius;
            }
            else if (q.Y < p.Y)
            {
                points[length - 1].Y -= dotDragGlyphRadius;
            }

            // Rect puts the two corners in order. Inflating by the same padding that shortened the
            // end segments makes the outer rectangles stop at the original end points. Example:
            // (0,0) to (10,0) with padding 2.5 becomes (2.5,0) to (7.5,0), which inflates to X
            // 0–10 and Y −2.5–2.5.
            for (int a = 0; a < length - 1; ++a)
            {
                var rect = new Rect(points[a], points[a + 1]);

                rect.Inflate(dotDragGlyphRadius, dotDragGlyphRadius);

                rects[a] = rect;
            }

            return rects;
        }

        /// <summary>
        /// This is -1 when the mouse is over no segment, otherwise the start index of the segment
        /// under the mouse.
        /// </summary>
        public int MousePositionPrePointIndex { get; private set; }

        /// <summary>
        /// True when the hovered segment is the first one, starting at the connection's first
        /// point.
        /// </summary>
        public bool PrePointIsFixed
        {
            get
            {
                return (this.MousePositionPrePointIndex == 0);
            }
        }

        /// <summary>
        /// True when the hovered segment is the last one, ending at the connection's final point.
        /// </summary>
        public bool PostPointIsFixed
        {
            get
            {
                var pts = ShapePoints;

                if (pts == null)
                {
                    return false;
                }

                return (this.MousePositionPrePointIndex == (pts.Length - 2));
            }
        }

        protected override void AddWorkspaceProperties(WorkspaceInfo wi)
        {
            var connection = Connection;
            var socket = connection.Socket;
            var plug = connection.Plug;

            // Nothing is saved when the socket no longer lists this plug among its plugs.
            if (!socket.GetPlugs().Contains(plug))
            {
                return;
            }

            var parent = GetFirstCommonHostParent(connection);

            // Saved when the common parent, or an ancestor of it, is among the features being
            // saved, or when the connection is listed itself; never without a common parent, which
            // the properties need as their placeholder.
            if (parent != null
                && ((parent.FindEquivalentOrAncestor(wi.Features) != null)
                || wi.Connections.Contains(connection)))
            {
                var cwp = new ConnectionWorkspaceProperties(parent, connection);

                cwp.TopLeft = TopLeft;
                cwp.ZOrder = ZOrder;
                cwp.ShapePoints = ShapePoints;

                wi.Add(cwp);
            }
        }

        /// <summary>
        /// Walks the socket's ancestor chain from the nearest group outward and returns the first
        /// group that is also in the plug's chain. That is the nearest shared group, or null when
        /// there is none.
        /// </summary>
        private IFeatureGroup GetFirstCommonHostParent(Connection connection)
        {
            var socketParents = GetParents(connection.Socket);
            var plugParents = GetParents(connection.Plug);

            var first = socketParents
                .FirstOrDefault(p => plugParents.Contains(p));

            return first;
        }

        private IFeatureGroup[] GetParents(IConnector connector)
        {
            var items = new List<IFeatureGroup>();

            // The host itself is left out; the list starts at its parent and runs outward, nearest
            // first.
            var parent = connector.Host.Parent;

            while (parent != null)
            {
                items.Add(parent);

                parent = parent.Parent;
            }

            return items.ToArray();
        }

        internal bool SetProperties(IWorkspaceResolver resolver)
        {
            var connection = this.Connection;

            var plug = connection.Plug;
            var socket = connection.Socket;

            // Returns false and changes nothing when the resolver holds no properties for this
            // connection. Otherwise ShapePoints is set through its setter, which rejects null and
            // may add an undo entry.
            var cwp = resolver.GetWorkspaceProperties<ConnectionWorkspaceProperties>(connection);

            bool result = (cwp != null);

            if (result)
            {
                this.TopLeft = cwp.TopLeft;
                this.ZOrder = cwp.ZOrder;
                this.ShapePoints = cwp.ShapePoints;
            }

            return result;
        }

        public ConnectionLineSegmentOrientation SegmentOrientation { get; private set; }

        protected override void OnDiscarding()
        {
            // The delegate unregistered here has to be the same one that was registered in the
            // constructor.
            base.OnDiscarding();

            this.Mediator.UnregisterHandler<ConnectionHighlightState>(
                "HighlightConnection",
                this.HighlightConnection);
        }

        Point[] m_shapePoints;

        bool m_isHighlighted;
        private double m_hitRectangleInflationFactor;
    }
}

using DALLETRA.WpfCommon;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DALLETRA.ProjectEditor.UserControls
{
    /// <summary>
    /// Renders connecting lines between tree-view nodes.
    /// </summary>
    /// <remarks>
    /// This control is designed to be used to decorate the content of a tree node.
    /// </remarks>
    public sealed class NodeLineDecorator : Decorator
    {
        /// <summary>
        /// A single frozen pen is shared by all instances, and freezing it lets it be reused across
        /// renders.
        /// </summary>
        private static readonly Pen s_linePen;

        static NodeLineDecorator()
        {
            // Loaded once, when the type is first used; a missing key, or a thickness that is not
            // a double, makes the type initializer fail.
            var rd = new ResourceDictionary();
            rd.Source = new Uri("pack://application:,,,/DALLETRA.ProjectEditor;component/Resources/NodeLineDecorator.xaml");

            s_linePen = GetNodeLinePen(rd);
        }

        private static Pen GetNodeLinePen(ResourceDictionary rd)
        {
            Brush brush = rd["NodeLineBrush"] as Brush;
            double thickness = (double)rd["NodeLineThickness"];

            Pen result = new Pen(brush, thickness);
            result.Freeze();

            return result;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="NodeLineDecorator"/>.
        /// </summary>
        public NodeLineDecorator()
        { }

        /// <summary>
        /// Gets the node line pen.
        /// </summary>
        /// <remarks>
        /// This gets the same pen for all instances of this control.
        /// </remarks>
        public Pen NodeLinePen
        {
            get { return s_linePen; }
        }

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
        /// </summary>
        /// <param name="constraint">An upper limit <see cref="T:System.Windows.Size"/> that should not be exceeded.</param>
        /// <returns>
        /// The <see cref="T:System.Windows.Size"/> that represents the desired size of the element.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            UIElement child = Child;
            // With no child the decorator takes no space and draws no lines.
            if (child == null)
                return default(Size);

            child.Measure(constraint);

            return child.DesiredSize;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="arrangeSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size result = base.ArrangeOverride(arrangeSize);

            // The lines depend on where child containers end up, so every arrange forces a fresh
            // render.
            this.InvalidateVisual(); //render

            return result;
        }

        // Renders the connecting lines for the node.
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            
            // Get the parent HeaderedItemsControl.
            HeaderedItemsControl rootContainer = this.FirstAncestor<HeaderedItemsControl>();
            // Outside a HeaderedItemsControl nothing is drawn.
            if (rootContainer == null)
                return;

            Point treeParentCenter;
            // Every point is expressed relative to the ancestor, so all lines share one coordinate
            // space.
            if (!TryGetHeaderCentre(rootContainer, rootContainer, out treeParentCenter)) //the tree parent relative to itself
                return; //ignore if no header

            // For each child node...
            foreach (object item in rootContainer.Items)
            {
                // Null when the container has not been generated yet, for example under
                // virtualisation; such items are skipped.
                FrameworkElement container = rootContainer.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                
                HeaderedItemsControl childAsHic = container as HeaderedItemsControl; //child is a HIC
                if (childAsHic != null)
                {
                    //i.e. the turning point for the first child
                    Point treeChildCenter; 
                    if (!TryGetHeaderCentre(childAsHic, rootContainer, out treeChildCenter))
                        return; //stop if a child container has no header

                    // The turn height is twice the header centre's Y; for a header centred at Y 10
                    // the horizontal run lies at Y 20, the bottom of the header.
                    DrawLine(treeParentCenter, treeChildCenter, treeParentCenter.Y * 2, drawingContext);
                    continue;
                }

                if (container != null) //child is not a hic, but a single template, uses default turning point
                {
                    Point node = new Point(container.ActualWidth / 2, container.ActualHeight / 2);
                    node = container.TranslatePoint(node, rootContainer); //centre node children, relative to tree parent (i.e. rootContainer)
                    DrawLine(treeParentCenter, node, treeParentCenter.Y * 2, drawingContext);
                }
            }
        }

        private bool TryGetHeaderCentre(HeaderedItemsControl control, UIElement relativeTo, out Point centre)
        {
            // Takes the first ContentPresenter found under the control and treats it as the
            // header.
            ContentPresenter header = control.Descendants<ContentPresenter>().FirstOrDefault() as ContentPresenter;
            if (header == null)
            {
                centre = default(Point);
                return false;
            }

            centre = new Point(header.ActualWidth / 2, header.ActualHeight / 2);
            centre = header.TranslatePoint(centre, relativeTo); //center header, relative to specified elem

            return true; //ok to used
        }

        //create a line
        private void DrawLine(Point from, Point to, double turningY, DrawingContext drawingContext)
        {
            Pen pen = this.NodeLinePen;
            // Children directly in line with the parent get a single segment and no turn.
            if (from.X == to.X)
            {
                //draw a straight line
                drawingContext.DrawLine(pen, from, to);
                return;
            }

            //draw a line with turning point
            Point turningPoint1 = new Point(from.X, turningY);
            Point turningPoint2 = new Point(to.X, turningPoint1.Y);

            PathGeometry seamGeometry = new PathGeometry();
            PathFigure seam = new PathFigure();
            seam.StartPoint = from;
            seam.Segments.Add(new LineSegment(turningPoint1, true));
            seam.Segments.Add(new LineSegment(turningPoint2, true));
            seam.Segments.Add(new LineSegment(to, true));
            seam.IsClosed = false;
            seamGeometry.Figures.Add(seam);

            drawingContext.DrawGeometry(null, pen, seamGeometry);
        }
    }
}

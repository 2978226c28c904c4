/*
 * Draws an open polyline through the view model's Points with a pen cloned once from a resource
 * dictionary and shared by all instances. After each draw it raises SizeChanged so
 * INotifySizeChanged listeners can react to the new content. Changes to Points redraw the path,
 * while changes to Thickness only update the pen.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    internal class DraggableConnectionDrawingVisual : TransformDrawingVisual, INotifySizeChanged
	{
        private static readonly Pen s_selectionIndicatorPen;

        /// <summary>
        /// Clone yields a modifiable pen so its Thickness can be assigned from the view model.
        /// </summary>
        static DraggableConnectionDrawingVisual()
        {
            // Load the clone of the pen from the resource dictionary and cache it
            s_selectionIndicatorPen = FindResource<Pen>(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/DALLETRA.Rendering;component/Resources/SelectionDragOutline.xaml")
            }, "SelectionIndicatorPen").Clone();
        }

        public DraggableConnectionDrawingVisual(DraggableConnectionViewModel viewModel)
            : base(viewModel)
        {
            SelectionIndicatorPen.Thickness = viewModel.Thickness;
            Render(viewModel);
        }

        public virtual Pen SelectionIndicatorPen
        {
            get { return s_selectionIndicatorPen; }
        }

        /// <summary>
        /// Needs at least one point: an empty array throws at points[0], and a single point gives a
        /// figure with no segments. For Points (0,0), (10,0), (10,20), the figure starts at (0,0)
        /// and adds two line segments.
        /// </summary>
        private void Render(DraggableConnectionViewModel viewModel)
        {
            Point[] points = viewModel.Points;
            int numPoints = points.Length;
            using (DrawingContext context = RenderOpen())
            {
                PathFigure pf = new PathFigure() {IsClosed = false};
                pf.StartPoint = points[0];

                var pathSegmentCollection = new PathSegmentCollection();

                for (int pointIndex = 1; pointIndex < numPoints; pointIndex++)
                    pathSegmentCollection.Add(new LineSegment()
                                                  {
                                                      Point = points[pointIndex]
                                                  });

                pf.Segments = pathSegmentCollection;

                PathFigureCollection pfc = new PathFigureCollection();
                pfc.Add(pf);

                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures = pfc;

                // The thickness is reapplied here so the drawn path uses the view model's current
                // value.
                SelectionIndicatorPen.Thickness = viewModel.Thickness;
                context.DrawGeometry(null, SelectionIndicatorPen, pathGeometry);
            }
            // Raised after the using block has closed the context, so the new drawing is in place
            // when listeners run.
            OnSizeChanged();
        }
        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);

            var vm = ViewModel as DraggableConnectionViewModel;
            switch (e.PropertyName)
            {
                case "Points":
                    Render(vm);
                    break;
                case "Thickness":
                    SelectionIndicatorPen.Thickness = vm.Thickness;
                    break;
            }
        }
        public event EventHandler SizeChanged;
        protected virtual void OnSizeChanged()
        {
            if (SizeChanged != null)
                SizeChanged(this, EventArgs.Empty);
        }
    }
}

using System;
using System.Windows.Media;
using System.Windows;
using DALLETRA.ViewModel.Visuals;
using System.ComponentModel;

namespace DALLETRA.Rendering.Visuals
{
    class SelectionDragOutlineDrawingVisual :  TransformDrawingVisual
    {
        static readonly Pen s_selectionIndicatorPen;

        /// <summary>
        /// Loaded once per type; the pen stays shared by every outline of this class.
        /// </summary>
        static SelectionDragOutlineDrawingVisual()
        {
            ResourceDictionary rd = new ResourceDictionary();
            // Absolute pack URI, so not dependent on current location within app.
            rd.Source = new Uri(
                "pack://application:,,,/DALLETRA.Rendering;component/Resources/SelectionDragOutline.xaml",
                UriKind.RelativeOrAbsolute);

            // Cloned so the thickness can be set, since resource instances may be frozen.
            s_selectionIndicatorPen = FindResource<Pen>(rd,
                "SelectionIndicatorPen").Clone();
        }


        public SelectionDragOutlineDrawingVisual(SelectionDragOutlineViewModel viewModel)
            : base(viewModel)
        {
            // This sets the thickness on the shared static pen, so every outline visual draws at
            // the thickness of the latest one constructed or changed.
            this.SelectionIndicatorPen.Thickness = viewModel.Thickness;
            Render(viewModel);
        }

        void Render(SelectionDragOutlineViewModel viewModel)
        {
            // Draw a selection indicator around each selected item by doing a Union
            // of their selection geometries.  Selection geometries are naturally
            // in coordinates relative to the item, so we need to offset the
            // individual geometries to make the union.  This is done by cloning
            // again and setting a translate transform, and combining.

            GeometryGroup geom = new GeometryGroup();
            // Items with no selection geometry are skipped; with none at all an empty group is
            // drawn.
            foreach (FrameworkVisualViewModel vm in viewModel.SelectedItems)
            {
                Geometry g = vm.SelectionGeometry;
                if (g != null)
                {
                    g = g.Clone();
                    // Offsets each item's geometry by its position relative to the outline's own
                    // top-left, bringing all of them into one coordinate space.
                    g.Transform = new TranslateTransform(
                        vm.TopLeft.X - viewModel.TopLeft.X,
                        vm.TopLeft.Y - viewModel.TopLeft.Y);
                    geom.Children.Add(g);
                }
            }

            Pen pen = this.SelectionIndicatorPen;
            pen.Thickness = viewModel.Thickness;
            using (DrawingContext dc = this.RenderOpen())
            {
                // No fill, only outline.
                dc.DrawGeometry(Brushes.Transparent, pen, geom);
            }
        }

        public virtual Pen SelectionIndicatorPen
        {
            get { return s_selectionIndicatorPen; }
        }

        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged (sender, e);
            SelectionDragOutlineViewModel viewModel = this.ViewModel
                as SelectionDragOutlineViewModel;

            switch (e.PropertyName)
            {
                case "Thickness":
                    // Only the pen is changed here; the outline already drawn keeps its old
                    // thickness until Render runs again.
                    this.SelectionIndicatorPen.Thickness = viewModel.Thickness;
                    break;

                default:
                    break;
            }
        }
    }

}

/*
 * Draws a rectangle with a shared brush and pen, sized from a SelectionRectangleViewModel's
 * TopLeft and BottomRight corners and drawn from the visual's own origin. The constructor sets the
 * pen thickness and draws once; after that, a BottomRight change redraws and a BorderThickness
 * change updates only the pen.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    internal class SelectionRectangleDrawingVisual : TransformDrawingVisual
    {
         #region Fields (2)

        private static readonly Brush s_selectionRectangleBrush;
        /// <summary>
        /// Static and cloned from the dictionary so its Thickness can be set; every instance shares
        /// this one pen, so the last thickness set applies to all of them.
        /// </summary>
        private static readonly Pen s_selectionRectanglePen;

        // ------======--------======--------======--------======--------======--------======--------======--------======

         #endregion Fields

         #region Constructors (1)

        static SelectionRectangleDrawingVisual()
        {
            var resourceDictionary = new ResourceDictionary
            {
                Source = new Uri(
                    "pack://application:,,,/DALLETRA.Rendering;component/Resources/SelectionRectangle.xaml")
            };

            // Brush
            s_selectionRectangleBrush =
                FindResource<Brush>(resourceDictionary, "SelectionRectangleBrush");

            // Pen
            s_selectionRectanglePen = FindResource<Pen>(resourceDictionary, "SelectionRectanglePen").Clone();
        }

        public SelectionRectangleDrawingVisual(SelectionRectangleViewModel viewModel)
            : base(viewModel)
        {
            SelectionRectanglePen.Thickness = viewModel.BorderThickness;
            Render(viewModel);
        }

        #endregion Constructors

         #region Properties and Indexers (2)

        public virtual Brush SelectionRectangleBrush
        {
            get
            {
                return s_selectionRectangleBrush;
            }
        }

        public virtual Pen SelectionRectanglePen
        {
            get
            {
                return s_selectionRectanglePen;
            }
        }

        #endregion Properties and Indexers

         #region Methods (2)

        private void Render(SelectionRectangleViewModel viewModel)
        {
            using (var context = RenderOpen())
            {
                // The difference of the two corners, used as the far corner of a rectangle drawn
                // from (0,0). Rect(Point, Point) covers both points, so a negative difference
                // still works: TopLeft (10,10) and BottomRight (4,30) give a rectangle from X -6
                // to 0 and Y 0 to 20.
                var size = new Point(
                    viewModel.BottomRight.X - viewModel.TopLeft.X,
                    viewModel.BottomRight.Y - viewModel.TopLeft.Y);
                context.DrawRectangle(
                    SelectionRectangleBrush,
                    SelectionRectanglePen,
                    new Rect(new Point(), size));
            }
        }

        protected override void ViewModel_PropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);
            var viewModel = ViewModel as SelectionRectangleViewModel;

            // Only BottomRight triggers a redraw; a TopLeft change alone leaves the drawn size as
            // it was.
            switch (e.PropertyName)
            {
                case "BottomRight":
                    Render(viewModel);
                    break;
                case "BorderThickness":
                    // Changes only the pen; no Render call is made for this property.
                    SelectionRectanglePen.Thickness = viewModel.BorderThickness;
                    break;
            }
        }

        #endregion Methods
    }
}

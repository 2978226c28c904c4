/*
 * Selection rectangle given by TopLeft from the base class and BottomRight. It starts as a
 * zero-size box at one point, and Area is rebuilt from the two corners on every read. Its border
 * thickness is the reciprocal of the zoom factor, so a zoom change also raises a change notice for
 * BorderThickness.
 */
using System.Linq.Expressions;
using System.Windows;
using DALLETRA.Common;

namespace DALLETRA.ViewModel.Visuals
{
    public class SelectionRectangleViewModel : AdorningVisualViewModel
    {
        Point m_bottomRight;

        public SelectionRectangleViewModel()
            : this(new Point())
        { }

        public SelectionRectangleViewModel(Point topLeft)
        {
            TopLeft = topLeft;
            // Both corners begin at the same point, giving a zero-size rectangle until BottomRight
            // is moved.
            BottomRight = topLeft;
        }

        public Point BottomRight
        {
            get { return m_bottomRight; }
            set { SetProperty(ref m_bottomRight, value, () => BottomRight); }
        }

        #region Explicit Getters

        public Rect Area
        {
            // Rect(Point, Point) builds the smallest rectangle holding both points, so dragging up
            // and left still works: TopLeft (10,10) and BottomRight (4,2) give X 4, Y 2, width 6,
            // height 8.
            get { return new Rect(TopLeft, BottomRight); }
        }

        #endregion // Explicit Getters

        #region Base Class Overrides

        protected override void OnZoomFactorChanged()
        {
            base.OnZoomFactorChanged();
            // BorderThickness is computed and has no setter, so its change notice must be raised
            // here.
            this.OnPropertyChanged(() => this.BorderThickness);
        }

        #endregion // Base Class Overrides

        #region BorderThickness Property

        /// <summary>
        /// Border thickness to apply to the widget that will be displayed.
        /// Changes based on the zoom level.
        /// </summary>
        public double BorderThickness
        {
            // Example: ZoomFactor 4 gives 0.25 and 0.5 gives 2.0; a ZoomFactor of 0 gives positive
            // infinity.
            get { return 1.0 / ZoomFactor; }
        }

        #endregion // BorderThickness Property
    }
}

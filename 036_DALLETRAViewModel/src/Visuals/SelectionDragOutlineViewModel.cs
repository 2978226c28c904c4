using System.Linq;
using System.Windows;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// Represents the dragging outline used when dragging a framework visual in order to move it.
    /// </summary>
    public class SelectionDragOutlineViewModel : AdorningVisualViewModel
    {
        //===============================================================================================
        // Constructors
        //===============================================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionDragOutlineViewModel"/> class.
        /// </summary>
        /// <param name="startingDragPoint">The starting drag point.</param>
        /// <param name="selectedItems">The selected items.</param>
        public SelectionDragOutlineViewModel(Point startingDragPoint, FrameworkVisualViewModel[] selectedItems)
        {
            SelectedItems = selectedItems;
            StartingDragPoint = startingDragPoint;

            // Min throws on an empty sequence, so the selection passed in must hold at least one
            // item, and it must not be null.
            SetTopLeft(startingDragPoint);
        }

        private void SetTopLeft(Point dragPoint)
        {
            //Determine the topleft of all selected items
            var connectionItems = SelectedItems.OfType<ConnectionVisualViewModel>();
            // Connections are measured by their Bounds and all other items by TopLeft, so each
            // item is counted once on the side that fits its kind.
            var featureItems = SelectedItems.Except(connectionItems);

            // The outline starts at the smallest X and smallest Y across all items; for items at
            // (10,40) and (30,20) it starts at (10,20), a corner neither item has.
            var left = connectionItems.Select(i => i.Bounds.TopLeft.X).Concat(featureItems.Select(i=>i.TopLeft.X)).Min();
            var top = connectionItems.Select(i => i.Bounds.TopLeft.Y).Concat(featureItems.Select(i => i.TopLeft.Y)).Min();

            TopLeft = new Point(left, top);

            // The starting corner is kept so the moved outline can be offset against it while
            // TopLeft changes during the drag.
            StartingTopLeft = TopLeft;
        }

        /// <summary>
        /// Gets the top left of the <see cref="SelectionDragOutlineViewModel"/> when it started.
        /// </summary>
        /// <value>The starting top left of the <see cref="SelectionDragOutlineViewModel"/>.</value>
        public Point StartingTopLeft { get;private set; }

        /// <summary>
        /// Gets the starting point of the drag that was used to move the <see cref="FrameworkVisualViewModel"/>.
        /// </summary>
        /// <value>The starting point of the drag.</value>
        public Point StartingDragPoint { get; private set; }

        /// <summary>
        /// Gets the selected items
        /// </summary>
        /// <value>The selected items.</value>
        public FrameworkVisualViewModel[] SelectedItems
        {
            get; private set;
        }

        //===============================================================================================
        // Methods
        //===============================================================================================

        protected override void OnZoomFactorChanged()
        {
            base.OnZoomFactorChanged();
            // Thickness is derived from ZoomFactor, so the binding must be told it changed
            // whenever the zoom does.
            this.OnPropertyChanged(() => Thickness);
        }

        /// <summary>
        /// Gets the outline thickness.
        /// </summary>
        public double Thickness
        {
            // Dividing by the zoom keeps the line one screen pixel wide; at zoom 4 it is 0.25
            // canvas units. A zoom of zero gives infinity.
            get { return 1.0 / ZoomFactor; }
        }
    }
}

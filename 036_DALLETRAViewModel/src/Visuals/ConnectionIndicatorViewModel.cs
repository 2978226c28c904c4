using System.Windows;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// Represents the line displayed when the user drags the mouse over
    /// a connector when creating a connection.
    /// </summary>
    public class ConnectionIndicatorViewModel : AdorningVisualViewModel
    {
        //===============================================================================================
        // Fields
        //===============================================================================================

        private Point m_dragPoint;

        //===============================================================================================
        // Constructors
        //===============================================================================================

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionIndicatorViewModel"/> class.
        /// </summary>
        public ConnectionIndicatorViewModel()
            : this(new Point())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionIndicatorViewModel"/> class.
        /// </summary>
        /// <param name="startPoint">The starting point of the connection indicator.</param>
        public ConnectionIndicatorViewModel(Point startPoint)
        {
            // The indicator starts as a zero-length line, with both ends on the start point until
            // the mouse moves.
            TopLeft = startPoint;
            DragPoint = startPoint;
        }

        //===============================================================================================
        // Properties
        //===============================================================================================

        /// <summary>
        /// Gets or sets the drag point - where the mouse moves over - the visual should
        /// end at.
        /// </summary>
        /// <value>The drag point.</value>
        public Point DragPoint
        {
            get
            {
                return m_dragPoint;
            }
            set
            {
                SetProperty(ref m_dragPoint, value, () => DragPoint);
            }
        }

        protected override void OnZoomFactorChanged()
        {
            base.OnZoomFactorChanged();
            // Thickness depends on ZoomFactor, so its change is raised alongside the zoom change.
            this.OnPropertyChanged(() => Thickness);
        }

        /// <summary>
        /// Gets the outline thickness.
        /// </summary>
        public double Thickness
        {
            // At zoom 0.5 the thickness is 2, keeping the line the same width on screen at every
            // zoom.
            get { return 1.0 / ZoomFactor; }
        }

        /// <summary>
        /// Gets or sets the start connector.
        /// </summary>
        /// <value>The start connector.</value>
        public ConnectorVisualViewModel StartConnector { get; set; }
        /// <summary>
        /// Gets or sets the end connector.
        /// </summary>
        /// <value>The end connector.</value>
        public ConnectorVisualViewModel EndConnector { get; set; }
    }
}

using System;
using System.Windows;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// Represents the type of visual that will be displayable by the adapter/view.
    /// </summary>
    public abstract class VisualViewModel : ViewModelBase, ILocatable
    {
        private Point m_topLeft;

        /// <summary>
        /// Indicates either (a) where the visual should be placed by the view, or
        /// (b) where this visual is by actual observation.  This point will be the
        /// top left point of the visual within the view.
        /// </summary>
        public virtual Point TopLeft
        {
            get { return m_topLeft; }
            set
            {
                // TopLeftSet stays true once any assignment happens, even one equal to the current
                // value, so it tells whether a position was ever given, not whether it changed.
                TopLeftSet = true;
                SetProperty(ref m_topLeft, value, () => TopLeft);
            }
        }

        public bool TopLeftSet { get; private set; }

        private Size m_size;

        /// <summary>
        /// Specifies the preferred size of the visual viewmodel object on the view.
        /// </summary>
        public Size Size
        {
            get { return m_size; }
            set
            {
                // SizeChanged fires only when the value actually changes, because SetProperty
                // reports whether it stored a new value.
                if (SetProperty(ref m_size, value, () => Size))
                {
                    OnSizeChanged();
                }
            }
        }
        
        internal event EventHandler SizeChanged;

        /// <summary>
        /// This method will get called when the value of the Size property
        /// has changed.
        /// </summary>
        protected virtual void OnSizeChanged()
        {
            if (SizeChanged != null) { SizeChanged(this, EventArgs.Empty); }
        }

        /// <summary>
        /// The bounds of the visual viewmodel object.
        /// </summary>
        public virtual Rect Bounds
        {
            // Computed from TopLeft and Size on each read, so overriding either changes the bounds
            // as well.
            get { return new Rect(TopLeft, Size); }
        }

        /// <summary>
        /// Specifies the z-order of the visual that holds this viewmodel.
        /// </summary>
        public virtual int ZOrder
        {
            get { return m_zOrder; }
            set
            {
                SetProperty(ref m_zOrder, value, () => ZOrder);
            }
        }

        private int m_zOrder;

        /// <summary>
        /// Indicates whether the visual produced by this viewmodel should 
        /// appear in the list of stacked items.
        /// </summary>
        public abstract bool IsAdorningVisualViewModel { get; }

        private double m_zoomFactor = 1.0d;

        /// <summary>
        /// Gets or sets how the visual is zoomed in or out.  A value of 
        /// 1.0 is unchanged zoom.  Values less that 1.0 are zoomed out 
        /// and values greater than 1.0 are zoomed in.  Values less than
        /// or equal to zero will throw an
        /// <exception cref="ArgumentOutOfRangeException"/>.
        /// </summary>
        public double ZoomFactor
        {
            get { return m_zoomFactor; }
            set
            {
                // Zero or negative values are rejected before storing, so the factor is always
                // positive; 0.5 halves and 2.0 doubles the displayed scale.
                if (value <= 0.0d)
                {
                    throw new ArgumentOutOfRangeException(
                        "value", "Zoom factor must be greater than zero");
                }
                // Setting an equal value raises no change, so OnZoomFactorChanged runs only on
                // real changes. No property change notification is raised here.
                if (m_zoomFactor != value)
                {
                    m_zoomFactor = value;
                    OnZoomFactorChanged();
                }
            }
        }

        /// <summary>
        /// A hook method that allows derived classes to perform some
        /// action when the zoom factor changes.
        /// </summary>
        protected virtual void OnZoomFactorChanged()
        {
        }

        protected override void  OnDiscarding()
        {
 	        base.OnDiscarding();
            // Clearing the event drops all subscribers so they do not keep a discarded visual
            // reachable.
            this.SizeChanged = null;
        }
    }
}

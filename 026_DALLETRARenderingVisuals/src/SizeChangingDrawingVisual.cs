using System;
using System.Windows;
using DALLETRA.ViewModel;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    /// <summary>
    /// An interface implemented by elements that change size upon rendering.
    /// </summary>
    interface INotifySizeChanged
    {
        /// <summary>
        /// This event is triggered when the size changes.
        /// </summary>
        event EventHandler SizeChanged;
        
    }

    /// <summary>
    /// A base class for diagram elements that can change size upon rendering.  They
    /// provide an event to notify observers of the change in size, so that parent
    /// elements can update their layout.
    /// </summary>
    abstract class SizeChangingDrawingVisual : SelectableDrawingVisual, INotifySizeChanged
    {
        /// <summary>
        /// A <see cref="SizeChangingDrawingVisual"/> is always instantiated for some
        /// <see cref="FrameworkVisualViewModel"/>.
        /// <param name="viewModel">The view-model powering the viewual.</param>
        /// </summary>
        protected SizeChangingDrawingVisual(FrameworkVisualViewModel viewModel)
            : base(viewModel) { }

        #region INotifySizeChanged implementation

        /// <summary>
        /// This event is triggered when the size changes.
        /// </summary>
        public event EventHandler SizeChanged;

        /// <summary>
        /// This method triggers the SizeChanged event.
        /// </summary>
        protected virtual void OnSizeChanged()
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot cause a null reference.
            EventHandler handler = this.SizeChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion
    }
}

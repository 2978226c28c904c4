using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using DALLETRA.ViewModel.Visuals;
using System.ComponentModel;
using System.Globalization;

namespace DALLETRA.Rendering.Visuals
{
    /// <summary>
    /// A base class for diagram elements that can be selected.  Upon selection,
    /// a drawing visual containing selection indicator graphics is shown, hosted
    /// in the child collection of this DrawingVisual.  Allows selection geometry
    /// and bounds to be calculated by including this drawing visual child.
    /// </summary>
    abstract class SelectableDrawingVisual : TransformDrawingVisual
    {
        /// <summary>
        /// This template pen is never changed; each instance works on its own clone.
        /// </summary>
        static readonly Pen s_selectionIndicatorPen;
        Geometry m_selectionIndicatorGeometry;

        static SelectableDrawingVisual()
        {
            ResourceDictionary rd = new ResourceDictionary();
            // Absolute pack URI, so not dependent on current location within app.
            rd.Source = new Uri(
                "pack://application:,,,/DALLETRA.Rendering;component/Resources/SelectionDragOutline.xaml",
                UriKind.RelativeOrAbsolute);

            s_selectionIndicatorPen = FindResource<Pen>(rd, "SelectionIndicatorPen");
        }

        protected SelectableDrawingVisual(FrameworkVisualViewModel viewModel)
            : base(viewModel)
        {
            // Marks the cache stale so the first read of SelectableBounds computes it.
            InvalidateSelectableBounds();
            this.SelectionIndicatorPen = s_selectionIndicatorPen.Clone();
            UpdateSelectionIndicatorPenThickness(viewModel);
            // Children[0] is reserved for the selection indicator; SelectionIndicator and
            // ClearChildren both rely on it staying first.
            Children.Add(new DrawingVisual());  // Space for element's selection indicator.
        }

        protected virtual void UpdateSelectionIndicatorPenThickness(FrameworkVisualViewModel viewModel)
        {
            // Only the pen changes; a highlight already on screen keeps its old thickness until it
            // is redrawn.
            this.SelectionIndicatorPen.Thickness = viewModel.SelectionOutlineThickness;
        }

        public virtual Pen SelectionIndicatorPen { get; private set; }

        #region Selection indicator

        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "IsSelected":
                    RefreshSelectionIndicator();
                    break;
                case "SelectionOutlineThickness":
                    UpdateSelectionIndicatorPenThickness(this.ViewModel as FrameworkVisualViewModel);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Refresh the selection indicator after operation ends, as we should
        /// show selected elements as highlighted and not selected elements as
        /// non-highlighted.
        /// </summary>
        protected void RefreshSelectionIndicator()
        {
            FrameworkVisualViewModel viewModel = this.ViewModel
                as FrameworkVisualViewModel;

            // Requires a FrameworkVisualViewModel; any other view-model type makes this throw.
            if (viewModel.IsSelected)
                ShowSelectionIndicator();
            else
                HideSelectionIndicator();
        }

        /// <summary>
        /// Return this element's child selection indicator.
        /// </summary>
        public DrawingVisual SelectionIndicator
        { get { return this.Children[0] as DrawingVisual; } }

        /// <summary>
        /// Clear all child visuals, except the selection indicator.
        /// </summary>
        protected virtual void ClearChildren()
        {
            // Keeps the indicator so it stays at index 0 after the other children are removed.
            DrawingVisual selectionIndicator = SelectionIndicator;
            this.Children.Clear();
            this.Children.Add(selectionIndicator);
        }

        public Geometry SelectionIndicatorGeometry
        {
            get { return m_selectionIndicatorGeometry; }
            protected set 
            { 
                // Pushed to the view-model as well, so drag outlines can union the same geometry.
                m_selectionIndicatorGeometry = value;
                FrameworkVisualViewModel viewModel = this.ViewModel as FrameworkVisualViewModel;
                if (viewModel != null)
                    viewModel.SelectionGeometry = value;
            }
        }
        #endregion

        #region Rendering helpers

        protected virtual void ShowSelectionIndicator()
        {
            // Opening the indicator's context replaces whatever it drew before, so showing twice
            // does not stack outlines.
            using (DrawingContext dc = this.SelectionIndicator.RenderOpen())
                dc.DrawGeometry(Brushes.Transparent, this.SelectionIndicatorPen,
                    this.SelectionIndicatorGeometry);
        }

        /// <summary>
        /// Hide the selection indicator by obtaining the <see cref="DrawingContext"/>
        /// for the <see cref="DrawingVisual"/> child and not drawing any geometry.
        /// </summary>
        protected virtual void HideSelectionIndicator()
        {
            using (DrawingContext dc = this.SelectionIndicator.RenderOpen())
            { }
        }

        /// <summary>
        /// Creates a <see cref="FormattedText"/> with the currently appropriate
        /// globalization characteristics.
        /// </summary>
        /// <param name="text">The text to wrap.</param>
        /// <param name="emSize">The em-size to use.</param>
        /// <param name="typeface">The typeface to use.</param>
        /// <returns>The formatted text object.</returns>
        protected static FormattedText GetFormattedText(string text,
                                                        double emSize,
                                                        Typeface typeface)
        {
            // The text is always laid out left to right with a black brush, whatever the culture.
            return new FormattedText(text,
                                     CultureInfo.CurrentCulture,
                                     FlowDirection.LeftToRight,
                                     typeface,
                                     emSize,
                                     Brushes.Black);
        }

        #endregion

        #region Bounds

        /// <summary>
        /// Invalidates the currently cached value of the SelectableBounds property.
        /// </summary>
        protected void InvalidateSelectableBounds()
        { m_selectableBoundsInvalidated = true; }

        bool m_selectableBoundsInvalidated;
        Rect m_selectableBounds;

        /// <summary>
        /// Return the selectable bounds of this element, which is determined
        /// relative to the parent element, and also includes the bounds of
        /// the child selection indicator drawing visual.  Cache for tested 
        /// performance improvement.
        /// </summary>
        protected virtual Rect SelectableBounds
        {
            get
            {
                if (m_selectableBoundsInvalidated)
                {
                    Rect cb = this.ContentBounds;
                    int n = this.Children.Count;
                    // Starts at 1 so the selection indicator child is left out of the bounds.
                    for (int i = 1; i < n; i++)
                    {
                        Rect b = VisualTreeHelper.GetContentBounds(this.Children[i]);
                        cb.Union(b);
                    }

                    // Might still have empty bounds when nothing actually
                    // rendered, so check for this.
                    if (cb == Rect.Empty)
                        cb = new Rect();

                    m_selectableBounds = cb;
                    m_selectableBoundsInvalidated = false;
                }

                return m_selectableBounds;
            }
        }

        /// <summary>
        /// Return the rendered bounds the union of this element's 
        /// ContentBounds property and its DescendantBounds property.
        /// </summary>
        public Rect Bounds
        {
            get
            {
                Rect cb = this.ContentBounds;
                cb.Union(this.DescendantBounds);
                // Same empty rule as SelectableBounds, but here the selection indicator's bounds
                // are included.
                if (cb == Rect.Empty)
                    cb = new Rect();

                return cb;
            }
        }
        #endregion
    }

}

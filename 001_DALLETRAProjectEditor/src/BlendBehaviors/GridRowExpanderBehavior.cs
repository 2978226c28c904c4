/*
 * Collapses a Grid row to its Expander's header height when the Expander collapses and restores it
 * when it expands. OnAttached finds the enclosing Grid and the row the Expander sits in, records
 * that row's height and applies the current expanded state at once. Then every Expanded or
 * Collapsed event reruns AdjustRowHeight. m_row and m_rowHeight are shared between attach time and
 * the handlers, and an optional GridSplitter is shown only while the row is expanded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using DALLETRA.WpfCommon;

namespace DALLETRA.ProjectEditor.BlendBehaviors
{
    // When an Expander with this behavior in a Grid is collapsed, the corresponding row shrinks to look like
    // the Expander's header.
    public sealed class GridRowExpanderBehavior : Behavior<Expander>
    {
        /// <summary>
        /// Optional splitter next to the row; AdjustRowHeight hides it while the Expander is
        /// collapsed so the collapsed row cannot be dragged open.
        /// </summary>
        public static readonly DependencyProperty SplitterProperty = DependencyProperty.Register(
            "Splitter", typeof(GridSplitter), typeof(GridRowExpanderBehavior));

        /// <summary>
        /// Shares RowDefinition's MinHeight property; its value is put on the row only while it is
        /// expanded, and collapsing sets the row's MinHeight to 0.
        /// </summary>
        public static readonly DependencyProperty MinHeightProperty = RowDefinition.MinHeightProperty.AddOwner(
            typeof(GridRowExpanderBehavior));

        public GridSplitter Splitter
        {
            get { return (GridSplitter)GetValue(SplitterProperty); }
            set { SetValue(SplitterProperty, value); }
        }

        public double MinHeight
        {
            get { return (double)GetValue(MinHeightProperty); }
            set { SetValue(MinHeightProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            Expander expander = AssociatedObject;
            Grid grid = AssociatedObject.FirstAncestor<Grid>();
            // Without an enclosing Grid the behavior does nothing: no row is tracked and no
            // handlers are added.
            if (grid == null)
            {
                return;
            }
            int rowIndex = Grid.GetRow(AssociatedObject);
            m_row = grid.RowDefinitions[rowIndex];

            // Remember the height of the row, so it can be restored when the Expander is expanded.
            m_rowHeight = m_row.Height;
            // If the Expander is initially collapsed, make it look collapsed.
            AdjustRowHeight();

            expander.Expanded += HandleExpandedCollapsed;
            expander.Collapsed += HandleExpandedCollapsed;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            Expander expander = AssociatedObject;
            expander.Expanded -= HandleExpandedCollapsed;
            expander.Collapsed -= HandleExpandedCollapsed;
        }

        private void HandleExpandedCollapsed(object sender, RoutedEventArgs e)
        {
            AdjustRowHeight();
        }

        private void AdjustRowHeight()
        {
            if (AssociatedObject.IsExpanded)
            {
                m_row.Height = m_rowHeight;
                m_row.MinHeight = MinHeight;
            }
            else
            {
                // Saved again on each collapse so a height changed meanwhile, for example by
                // dragging the splitter, is what expanding restores: a row at 200 pixels becomes
                // Auto, and expanding puts back 200 pixels.
                m_rowHeight = m_row.Height;
                m_row.Height = GridLength.Auto;
                m_row.MinHeight = 0;
            }
            GridSplitter splitter = Splitter;
            if (splitter != null)
            {
                splitter.Visibility = AssociatedObject.IsExpanded ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        RowDefinition m_row;
        GridLength m_rowHeight;
    }
}

using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    /// <summary>
    /// Shows a button over the right-hand end of a list box item. The owner calls Remove when the
    /// item is no longer selected.
    /// </summary>
    internal class ActionableListBoxItemAdorner : Adorner
    {
        public ActionableListBoxItemAdorner(ListBoxItem adornedElement, AdornerLayer layer, Button content)
            : base(adornedElement)
        {
            m_content = content;
            m_content.HorizontalAlignment = HorizontalAlignment.Right;
            m_content.VerticalAlignment = VerticalAlignment.Center;
            AddLogicalChild(content);
            AddVisualChild(content);
            // There is no layer before the item is in the visual tree; nothing is shown then.
            if (layer != null)
            {
                layer.Add(this);
                m_layer = layer;
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            m_content.Measure(constraint);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_content.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_content;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new ArrayList { m_content }.GetEnumerator(); }
        }

        /// <summary>
        /// Takes the adorner off its layer and releases the shared button so it can be shown on
        /// another item.
        /// </summary>
        public void Remove()
        {
            if (m_layer != null)
            {
                m_layer.Remove(this);
                m_layer = null;
            }
            RemoveVisualChild(m_content);
            RemoveLogicalChild(m_content);
        }

        private readonly Button m_content;
        private AdornerLayer m_layer;
    }
}

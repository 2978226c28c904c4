/*
 * Puts a TextBox over a TextBlock so its text can be edited in place, with the box starting out
 * holding the block's text. Enter, Return or loss of focus raises Commit, and Escape raises
 * Cancel. Cancel is also raised if the box cannot take focus once it has loaded. The adorner hosts
 * the TextBox as its only visual and logical child and sizes itself to the box. The owner reads
 * Text and then calls Remove, which stops the box's events and takes the adorner off its layer.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    internal class EditableTextBlockAdorner : Adorner
    {
        public event EventHandler Commit;
        public event EventHandler Cancel;

        public EditableTextBlockAdorner(TextBlock textBlock, AdornerLayer adornerLayer, double minWidth)
            : base(textBlock)
        {
            // m_textBox must be set before SetFocus is called, because SetFocus hooks Loaded
            // through the field rather than through its parameter.
            var tb = CreateTextBox(textBlock, minWidth);
            m_textBox = tb;
            SetFocus(tb);
            tb.KeyDown += TextBox_KeyDown;
            tb.LostFocus += TextBox_LostFocus;

            // The box draws and takes input inside the adorner only once it is a child here, and
            // VisualChildrenCount and GetVisualChild report it to the layout system.
            AddLogicalChild(tb);
            AddVisualChild(tb);
            adornerLayer.Add(this);
            m_adornerLayer = adornerLayer;
        }

        private static TextBox CreateTextBox(TextBlock textBlock, double minWidth)
        {
            var tb = new TextBox();
            tb.Margin = new Thickness(-1, -1, 0, 1);
            var p = textBlock.Padding;
            // The offsets line the box's text up with the block's text. For example, block padding
            // of (5,2,5,2) becomes (2,1,3,1), and the height is 2 more than the block's rendered
            // height.
            tb.Padding = new Thickness(p.Left - 3, p.Top - 1, p.Right - 2, p.Bottom - 1);
            tb.MinWidth = minWidth;
            tb.Height = textBlock.RenderSize.Height + 2;
            tb.Text = textBlock.Text;
            return tb;
        }

        private void SetFocus(TextBox textBox)
        {
            RoutedEventHandler handler = null;
            // The box can only take focus once it is in the visual tree, so this waits for Loaded
            // and then removes itself so it runs just once. If focus cannot be taken, the edit is
            // cancelled.
            handler = (s, e) =>
                         {
                             textBox.SelectAll();
                             textBox.Loaded -= handler;
                             if (!textBox.Focus())
                             {
                                 OnCancel();
                             }
                         };
            m_textBox.Loaded += handler;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking the key handled keeps Escape and Enter from reaching other handlers.
            // Key.Enter and Key.Return are the same enum value.
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                OnCancel();
            }
            else if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                e.Handled = true;
                OnCommit();
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clicking or tabbing away counts as accepting the edit.
            OnCommit();
        }

        protected virtual void OnCommit()
        {
            OnEvent(Commit);
        }

        protected virtual void OnCancel()
        {
            OnEvent(Cancel);
        }

        private void OnEvent(EventHandler handler)
        {
            // Raising an event with no subscribers does nothing.
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public string Text
        {
            get { return m_textBox.Text; }
        }

        /// <summary>
        /// The adorner asks for exactly the box's desired size and then stretches the box over
        /// whatever size it is given.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            m_textBox.Measure(constraint);
            return m_textBox.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_textBox.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is not checked, since VisualChildrenCount is always 1.
            return m_textBox;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new ArrayList { m_textBox }.GetEnumerator(); }
        }

        /// <summary>
        /// Once the handlers are removed, the box raises no more Commit or Cancel. Setting
        /// m_adornerLayer to null makes a second call skip the layer removal.
        /// </summary>
        public void Remove()
        {
            var tb = m_textBox;
            tb.KeyDown -= TextBox_KeyDown;
            tb.LostFocus -= TextBox_LostFocus;
            if (m_adornerLayer != null)
            {
                m_adornerLayer.Remove(this);
                m_adornerLayer = null;
            }
        }

        private readonly TextBox m_textBox;
        private AdornerLayer m_adornerLayer;
    }
}

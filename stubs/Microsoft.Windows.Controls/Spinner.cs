// Stand-in for the Extended WPF Toolkit 1.x Spinner, written from DALLETRA's callers: a content
// control with an up and a down repeat button beside its content; each press raises Spin. Its
// default look is built in code; a template may replace it, naming its buttons
// PART_IncreaseButton and PART_DecreaseButton.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Windows.Controls
{
    [TemplatePart(Name = IncreaseButtonName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = DecreaseButtonName, Type = typeof(ButtonBase))]
    public class Spinner : ContentControl
    {
        private const string IncreaseButtonName = "PART_IncreaseButton";
        private const string DecreaseButtonName = "PART_DecreaseButton";

        private ButtonBase m_increaseButton;
        private ButtonBase m_decreaseButton;

        static Spinner()
        {
            TemplateProperty.OverrideMetadata(typeof(Spinner), new FrameworkPropertyMetadata(CreateDefaultTemplate()));
        }

        public event EventHandler<SpinEventArgs> Spin;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (m_increaseButton != null)
                m_increaseButton.Click -= IncreaseButton_Click;
            if (m_decreaseButton != null)
                m_decreaseButton.Click -= DecreaseButton_Click;
            m_increaseButton = GetTemplateChild(IncreaseButtonName) as ButtonBase;
            m_decreaseButton = GetTemplateChild(DecreaseButtonName) as ButtonBase;
            if (m_increaseButton != null)
                m_increaseButton.Click += IncreaseButton_Click;
            if (m_decreaseButton != null)
                m_decreaseButton.Click += DecreaseButton_Click;
        }

        /// <summary>
        /// In this stub, both buttons always raise Spin. The toolkit's Spinner has a
        /// ValidSpinDirection property that can turn either direction off.
        /// </summary>
        protected virtual void OnSpin(SpinEventArgs e)
        {
            EventHandler<SpinEventArgs> handler = Spin;
            if (handler != null)
                handler(this, e);
        }

        private void IncreaseButton_Click(object sender, RoutedEventArgs e)
        {
            OnSpin(new SpinEventArgs(SpinDirection.Increase));
        }

        private void DecreaseButton_Click(object sender, RoutedEventArgs e)
        {
            OnSpin(new SpinEventArgs(SpinDirection.Decrease));
        }

        // Content on the left; the two repeat buttons stacked on the right.
        private static ControlTemplate CreateDefaultTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(DockPanel));

            var buttons = new FrameworkElementFactory(typeof(UniformGrid));
            buttons.SetValue(UniformGrid.ColumnsProperty, 1);
            buttons.SetValue(DockPanel.DockProperty, Dock.Right);
            buttons.AppendChild(CreateButton(IncreaseButtonName, "\u25B2"));
            buttons.AppendChild(CreateButton(DecreaseButtonName, "\u25BC"));
            panel.AppendChild(buttons);

            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            var template = new ControlTemplate(typeof(Spinner)) { VisualTree = panel };
            template.Seal();
            return template;
        }

        private static FrameworkElementFactory CreateButton(string name, string glyph)
        {
            var button = new FrameworkElementFactory(typeof(RepeatButton), name);
            button.SetValue(ContentControl.ContentProperty, glyph);
            button.SetValue(Control.FontSizeProperty, 6.0);
            button.SetValue(Control.PaddingProperty, new Thickness(2, 0, 2, 0));
            button.SetValue(UIElement.FocusableProperty, false);
            return button;
        }
    }
}

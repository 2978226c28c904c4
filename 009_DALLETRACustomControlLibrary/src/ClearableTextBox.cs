/*
 * Extends TextBox with a watermark string, a flag for showing a search icon when empty, and a
 * command that empties the text. The static constructor redirects WPF's default style lookup to a
 * style keyed by this type. In this code the two properties only store values, and ClearCommand
 * only clears the text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DALLETRA.MvvmCore;

namespace DALLETRA.CustomControlLibrary
{
    /// <summary>
    /// Custom TextBox with a Clear Text Button
    /// </summary>
    public class ClearableTextBox : TextBox
    {

        /// <summary>
        /// No metadata is given, so WatermarkText starts as null. ShowSearchIconWhenEmpty below
        /// defaults to true.
        /// </summary>
        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.Register("WatermarkText", typeof(string), typeof(ClearableTextBox));
        
        public static readonly DependencyProperty ShowSearchIconWhenEmptyProperty =
            DependencyProperty.Register("ShowSearchIconWhenEmpty", typeof(bool), typeof(ClearableTextBox), new PropertyMetadata(true));

        static ClearableTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ClearableTextBox), new FrameworkPropertyMetadata(typeof(ClearableTextBox)));
        }

        public string WatermarkText
        {
            get { return (string)GetValue(WatermarkTextProperty); }
            set { SetValue(WatermarkTextProperty, value); }
        }

        public bool ShowSearchIconWhenEmpty
        {
            get { return (bool)GetValue(ShowSearchIconWhenEmptyProperty); }
            set { SetValue(ShowSearchIconWhenEmptyProperty, value); }
        }

        public ClearableTextBox()
        {
            // One command is created per instance. It calls TextBox.Clear, which empties Text, and
            // it ignores its parameter.
            ClearCommand = new RelayCommand(o => Clear());
        }

        #region Public Interfaces

        /// <summary>
        /// The private setter means the instance created in the constructor is the only value this
        /// property ever holds.
        /// </summary>
        public ICommand ClearCommand { get; private set; }

        #endregion
    }
}

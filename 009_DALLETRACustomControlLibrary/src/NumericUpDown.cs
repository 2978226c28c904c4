/*
 * Implements a numeric entry control whose double Value is clamped between optional Minimum and
 * Maximum limits, optionally restricted to integers, and edited through a templated text box and
 * spinner. Coercion callbacks keep the limits ordered and consistent with IntegersOnly. Every
 * limit or mode change re-coerces the dependent properties and picks a regular expression that
 * each keystroke, deletion or paste must match before it is accepted. Text becomes Value only on
 * Enter or loss of focus, after which the text is rewritten from Value in invariant culture.
 * BindingValue mirrors Value both ways so a binding sees the coerced result.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DALLETRA.CustomControlLibrary
{
    /// <summary>
    /// A control to allow users to enter a number.
    /// </summary>
    [TemplatePart(Name = "PART_Spinner", Type = typeof(Microsoft.Windows.Controls.Spinner))]
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    public class NumericUpDown : Control
    {
        #region Minimum

        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty
            = DependencyProperty.Register(
                "Minimum",
                typeof(double?),
                typeof(NumericUpDown),
                new PropertyMetadata(default(double?), OnMinimumChanged, CoerceMinimum));

        /// <summary>
        /// Infinities and NaN are handled by CoerceLimitingValue, and a finite Minimum above
        /// Maximum is lowered to Maximum. With IntegersOnly, if both limits sit strictly between
        /// the same two consecutive integers, Minimum is floored so the range holds an integer:
        /// Minimum 2.3 with Maximum 2.7 becomes 2.
        /// </summary>
        private static object CoerceMinimum(DependencyObject d, object value)
        {
            var nud = (NumericUpDown)d;

            var min = CoerceLimitingValue(nud, (double?)value, v => nud.Maximum.HasValue ? Math.Min(v, nud.Maximum.Value) : v);

            if (nud.IntegersOnly && min is double)
            {
                var doubleMin = (double)min;
                // A Minimum equal to double.MinValue, which is what negative infinity maps to, is
                // left unfloored.
                if (doubleMin > double.MinValue && nud.Maximum.HasValue
                    && LimitsDoNotSpanInteger(doubleMin, nud.Maximum.Value))
                {
                    min = Math.Floor(doubleMin);
                }
            }

            return min;
        }

        /// <summary>
        /// Mirror of CoerceMinimum: a finite Maximum below Minimum is raised to it. With
        /// IntegersOnly, a Maximum of 2.7 above a Minimum of 2.3 is raised to the ceiling, 3.
        /// </summary>
        private static object CoerceMaximum(DependencyObject d, object value)
        {
            var nud = (NumericUpDown)d;

            var max = CoerceLimitingValue(nud, (double?)value, v => nud.Minimum.HasValue ? Math.Max(v, nud.Minimum.Value) : v);

            if (nud.IntegersOnly && max is double)
            {
                var doubleMax = (double)max;
                // A Maximum equal to double.MaxValue, which is what positive infinity maps to, is
                // left as is.
                if (doubleMax < double.MaxValue && nud.Minimum.HasValue
                    && LimitsDoNotSpanInteger(nud.Minimum.Value, doubleMax))
                {
                    max = Math.Ceiling(doubleMax);
                }
            }

            return max;
        }

        /// <summary>
        /// Maps null to null, and negative and positive infinity to double.MinValue and
        /// double.MaxValue. NaN maps to DependencyProperty.UnsetValue, which makes WPF reject the
        /// new value and keep the previous one. Any other value goes through func, which clamps it
        /// against the opposite limit.
        /// </summary>
        private static object CoerceLimitingValue(NumericUpDown nud, double? value, Func<double, double> func)
        {
            if (value != null)
            {
                var limitingValue = value.Value;

                if (double.IsNegativeInfinity(limitingValue))
                {
                    return double.MinValue;
                }
                else if (double.IsPositiveInfinity(limitingValue))
                {
                    return double.MaxValue;
                }
                else if (double.IsNaN(limitingValue))
                {
                    return DependencyProperty.UnsetValue;
                }
                else
                {
                    return func(limitingValue);
                }
            }

            return null;
        }

        /// <summary>
        /// True only when neither limit is an integer and both lie in the same unit interval. For
        /// Min 2.3 and Max 2.7: floor 2 &lt; 2.3, ceiling 3 &gt; 2.7 and 3 == 2 + 1, so true. For
        /// Min 2.3 and Max 3.7: ceiling 4 is not 2 + 1, so false, since 3 is already in range. For
        /// Min 2.0 the floor equals min, so false.
        /// </summary>
        private static bool LimitsDoNotSpanInteger(double min, double max)
        {
            var floorMin = Math.Floor(min);
            var ceilMax = Math.Ceiling(max);

            return (floorMin < min) && (ceilMax > max) && (ceilMax == floorMin + 1);
        }

        #endregion // Minimum

        #region Maximum

        /// <summary>
        /// Identifies the <see cref="Maximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty
            = DependencyProperty.Register(
                "Maximum",
                typeof(double?),
                typeof(NumericUpDown),
                new PropertyMetadata(default(double?), OnMaximumChanged, CoerceMaximum));

        /// <summary>
        /// Maximum is re-coerced first so it is clamped to the new Minimum before Value is clamped
        /// against both. The regex is rebuilt because Minimum decides whether a minus sign may be
        /// typed.
        /// </summary>
        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            d.CoerceValue(MaximumProperty);
            d.CoerceValue(ValueProperty);
            UpdateRegularExpression(d);
        }

        /// <summary>
        /// Same order from the other side: Minimum, then Value, then the regex, since Maximum
        /// decides whether unsigned or plus-signed text may be typed.
        /// </summary>
        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            d.CoerceValue(MinimumProperty);
            d.CoerceValue(ValueProperty);
            UpdateRegularExpression(d);
        }

        /// <summary>
        /// Lets the static change callbacks reach the instance method of the same name.
        /// </summary>
        private static void UpdateRegularExpression(DependencyObject d)
        {
            var nud = (NumericUpDown)d;
            nud.UpdateRegularExpression();
        }

        #endregion // Maximum

        #region Value

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register(
                "Value",
                typeof(double),
                typeof(NumericUpDown),
                new PropertyMetadata(0.0, OnValueChanged, CoerceCurrentValue));

        /// <summary>
        /// Clamps Value to whichever limit it crosses. With IntegersOnly the substituted limit is
        /// rounded inward, so Minimum 2.3 turns a value of 1 into 3 and Maximum 7.8 turns 9 into 7.
        /// A value already inside the limits is returned as is.
        /// </summary>
        private static object CoerceCurrentValue(DependencyObject d, object value)
        {
            var nud = (NumericUpDown)d;
            var doubleValue = (double)value;

            var min = nud.Minimum;
            var max = nud.Maximum;

            if (min.HasValue && doubleValue < min.Value)
            {
                doubleValue = nud.IntegersOnly ? Math.Ceiling(min.Value) : min.Value;
            }
            else if (max.HasValue && doubleValue > max.Value)
            {
                doubleValue = nud.IntegersOnly ? Math.Floor(max.Value) : max.Value;
            }

            return doubleValue;
        }

        /// <summary>
        /// Copies the coerced Value into BindingValue, then rewrites the text box. For example,
        /// with Value 50 and Maximum 100, a source pushing 150 ends with Value 100, and 100 is
        /// written back to BindingValue.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var nud = (NumericUpDown)d;
            nud.BindingValue = nud.Value;
            nud.UpdateTextBoxText();
        }

        #endregion // Value

        #region BindingValue

        /// <summary>
        /// Identifies the <see cref="BindingValue"/> dependency property.
        /// 
        /// Note that BindingValue must be initialized 
        /// to 0.0 (which is what double's default is anyway) to fix a problem where this property doesn't coerce
        /// Value in OnBindingValueChanged.
        /// </summary>
        public static readonly DependencyProperty BindingValueProperty
            = DependencyProperty.Register(
                "BindingValue",
                typeof(double),
                typeof(NumericUpDown),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnBindingValueChanged));

        /// <summary>
        /// Routes incoming binding values through Value so they pass CoerceCurrentValue. When
        /// coercion changes the value, OnValueChanged sets BindingValue to the result. That
        /// assignment sets Value to the number it already holds, so no further change fires and the
        /// exchange stops.
        /// </summary>
        private static void OnBindingValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var nud = (NumericUpDown)d;
            nud.Value = nud.BindingValue;
        }

        #endregion // BindingValue

        #region IntegersOnly

        /// <summary>
        /// Identifies the <see cref="IntegersOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IntegersOnlyProperty
            = DependencyProperty.Register(
                "IntegersOnly",
                typeof(bool),
                typeof(NumericUpDown),
                new PropertyMetadata(true, OnIntegersOnlyChanged));

        /// <summary>
        /// Value, both limits and Increment each have an integer-specific coercion rule, so all are
        /// re-coerced. The regex is rebuilt because integer mode forbids a decimal point.
        /// </summary>
        private static void OnIntegersOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            d.CoerceValue(ValueProperty);
            d.CoerceValue(MinimumProperty);
            d.CoerceValue(MaximumProperty);
            d.CoerceValue(IncrementProperty);
            UpdateRegularExpression(d);
        }

        #endregion // IntegersOnly

        #region AllowSpin

        /// <summary>
        /// Identifies the <see cref="AllowSpin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowSpinProperty
            = DependencyProperty.Register(
                "AllowSpin",
                typeof(bool),
                typeof(NumericUpDown),
                new PropertyMetadata(true));

        #endregion // AllowSpin

        #region FormatString

        /// <summary>
        /// The default shows at least one decimal place plus optional further digits, so 3 displays
        /// as 3.0 and 2.25 as 2.25. It is used only while IntegersOnly is false.
        /// </summary>
        public static readonly DependencyProperty FormatStringProperty
            = DependencyProperty.Register(
                "FormatString",
                typeof(string),
                typeof(NumericUpDown),
                new PropertyMetadata("0.0###############", OnFormatStringChanged));

        /// <summary>
        /// Only the displayed text is refreshed; Value is untouched.
        /// </summary>
        private static void OnFormatStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var nud = (NumericUpDown)d;
            nud.UpdateTextBoxText();
        }

        #endregion // FormatString

        #region Increment

        /// <summary>
        /// ValidateIncrement rejects zero, negatives and NaN, since NaN &gt; 0 is false, so
        /// SetValue throws for those instead of coercing them.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty
            = DependencyProperty.Register(
                "Increment",
                typeof(double),
                typeof(NumericUpDown),
                new PropertyMetadata(1.0, null, CoerceIncrement),
                ValidateIncrement);

        private static bool ValidateIncrement(object value)
        {
            var doubleValue = (double)value;
            return doubleValue > 0.0;
        }

        /// <summary>
        /// With IntegersOnly the step is rounded away from zero, so 2.5 becomes 3. A step that
        /// rounds to 0, such as 0.4, becomes 1 so spinning still moves the value.
        /// </summary>
        private static object CoerceIncrement(DependencyObject d, object value)
        {
            var nud = (NumericUpDown)d;
            var doubleValue = (double)value;

            if (nud.IntegersOnly)
            {
                doubleValue = Math.Round(doubleValue, MidpointRounding.AwayFromZero);
                if (0.0 == doubleValue)
                {
                    doubleValue = 1.0;
                }
            }

            return doubleValue;
        }

        #endregion // Increment

        #region Fields

        /// <summary>
        /// Pattern that proposed text box contents must match. It is first set in the constructor
        /// and replaced whenever a limit or IntegersOnly changes.
        /// </summary>
        private Regex m_regex;

        static readonly Regex s_disallowed = new Regex(@"^[\.+-]+$");
        /// <summary>
        /// Shared across instances: one slot per combination of the three flags numbered by
        /// GetIndex, filled on demand by GetRegularExpression.
        /// </summary>
        static readonly Regex[] s_regexes = new Regex[8];

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Redirects the default style lookup to this type and gives the control a gray border one
        /// unit thick by default.
        /// </summary>
        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
            BorderBrushProperty.AddOwner(typeof(NumericUpDown), new FrameworkPropertyMetadata(Brushes.Gray));
            BorderThicknessProperty.AddOwner(typeof(NumericUpDown), new FrameworkPropertyMetadata(new Thickness(1.0)));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="NumericUpDown"/>.
        /// </summary>
        public NumericUpDown()
        {
            // Sets m_regex before any input handler can call IsMatch. No text box exists yet, so
            // the text refresh inside does nothing.
            UpdateRegularExpression();
        }

        #endregion // Constructors

        #region Control Overrides

        /// <summary>
        /// Both template parts are looked up by name. A missing part gets no handlers and leaves
        /// the TextBox or Spinner property null. The text is refreshed at once so a new text box
        /// shows the current Value.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var textBox = this.Template.FindName("PART_TextBox", this) as TextBox;
            if (textBox != null)
            {
                textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
                textBox.PreviewTextInput += TextBox_PreviewTextInput;
                textBox.LostFocus += TextBox_LostFocus;
                // Pasted text is checked against the same pattern as typed text.
                DataObject.AddPastingHandler(textBox, OnPaste);
            }
            this.TextBox = textBox;
            UpdateTextBoxText();

            var spinner = this.Template.FindName("PART_Spinner", this) as Microsoft.Windows.Controls.Spinner;
            if (spinner != null)
            {
                spinner.Spin += Spinner_Spin;
            }
            this.Spinner = spinner;
        }

        #endregion // Control Overrides

        #region Properties

        /// <summary>
        /// Gets the <see cref="TextBox"/> that is part of this <see cref="NumericUpDown"/> control.
        /// This value can be null.
        /// </summary>
        protected TextBox TextBox { get; private set; }

        /// <summary>
        /// Gets the <see cref="Spinner"/> that is part of this <see cref="NumericUpDown"/> control.
        /// This value can be null.
        /// </summary>
        protected Microsoft.Windows.Controls.Spinner Spinner { get; private set; }

        #region Minimum

        /// <summary>
        /// Gets or sets the minimum value that <see cref="Value"/> may be.
        /// </summary>
        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        #endregion // Minimum

        #region Maximum

        /// <summary>
        /// Gets or sets the maximum value that <see cref="Value"/> may be.
        /// </summary>
        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        #endregion // Maximum

        #region Value

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion // Value

        #region BindingValue

        /// <summary>
        /// Gets or sets a value that mirrors <see cref="Value"/> and binds two-way by default.
        /// </summary>
        public double BindingValue
        {
            get { return (double)GetValue(BindingValueProperty); }
            set { SetValue(BindingValueProperty, value); }
        }

        #endregion // BindingValue

        #region IntegersOnly

        /// <summary>
        /// Gets or sets whether this control only holds an integer value.
        /// 
        /// True to only allow integer values; otherwise, false.
        /// </summary>
        public bool IntegersOnly
        {
            get { return (bool)GetValue(IntegersOnlyProperty); }
            set { SetValue(IntegersOnlyProperty, value); }
        }

        #endregion // IntegersOnly

        #region AllowSpin

        /// <summary>
        /// Gets or sets whether this control should respond to spin events.
        /// 
        /// True to allow spin events to change the value; otherwise, false.
        /// </summary>
        public bool AllowSpin
        {
            get { return (bool)GetValue(AllowSpinProperty); }
            set { SetValue(AllowSpinProperty, value); }
        }

        #endregion // AllowSpin

        #region FormatString

        /// <summary>
        /// Gets or sets the format to use when converting the Value to a string.
        /// </summary>
        /// <seealso cref="System.String.Format(string,object)"/>
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        #endregion // FormatString

        #region Increment
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }
        #endregion // Increment

        #endregion // Properties

        #region Implementation

        #region Text Input

        /// <summary>
        /// Return commits the typed text, and Up and Down step Value by Increment when spinning is
        /// allowed. Space is marked handled so it cannot be entered. Backspace and Delete are
        /// checked against the pattern before they take effect, and other keys are left unhandled
        /// here.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    SetValueFromText();
                    break;
                case Key.Up:
                    if (AllowSpin)
                    {
                        IncrementValue();
                    }
                    break;
                case Key.Down:
                    if (AllowSpin)
                    {
                        DecrementValue();
                    }
                    break;
                case Key.Space:
                    e.Handled = true;
                    break;
                case Key.Back:
                    PreviewBackspaceOrDelete(e, isBackspace: true);
                    break;
                case Key.Delete:
                    PreviewBackspaceOrDelete(e, isBackspace: false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the preview of both the backspace and delete keys.
        /// </summary>
        /// <param name="isBackspace">True if this is the backspace key, or false if it's the delete key.</param>
        private void PreviewBackspaceOrDelete(KeyEventArgs e, bool isBackspace)
        {
            // Marking the key handled cancels the deletion. For example, with text 105 and the
            // caret after the 1, Backspace would leave 05, which no pattern accepts because a
            // leading zero must stand alone.
            var proposedText = GetProposedText(TextBox, deleteToLeft: isBackspace);
            e.Handled = !IsMatch(proposedText);
        }

        /// <summary>
        /// The typed characters are tried on a copy of the text and rejected unless the result
        /// matches. With IntegersOnly, a dot after 12 is blocked because 12. fails the integer
        /// pattern.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var proposedText = GetProposedText(TextBox, e.Text);
            e.Handled = !IsMatch(proposedText);
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SetValueFromText();
        }

        /// <summary>
        /// Converts the text to Value, which passes through coercion, then rewrites the text from
        /// Value. Empty text, or text of only signs and dots, leaves Value unchanged, so the
        /// rewrite restores the previous number. The final refresh matters when the parsed number
        /// coerces to the current Value and no change callback fires, e.g. Value 100 with Maximum
        /// 100 and 150 typed.
        /// </summary>
        private void SetValueFromText()
        {
            var tb = TextBox;
            if (tb == null)
            {
                return;
            }

            var text = tb.Text;
            if (!string.IsNullOrEmpty(text) && !s_disallowed.IsMatch(text))
            {
                // Invariant culture agrees with the patterns, which accept only a dot as the
                // decimal separator.
                this.Value = Convert.ToDouble(text, CultureInfo.InvariantCulture);
            }

            UpdateTextBoxText();
        }

        /// <summary>
        /// Payloads without text are cancelled outright. Text payloads are cancelled unless the
        /// text they would produce matches the pattern.
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                var proposedText = GetProposedText(TextBox, Convert.ToString(e.DataObject.GetData(DataFormats.Text)));
                if (!IsMatch(proposedText))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Gets the text that would result from inserting the specified text at the caret, replacing the selection.
        /// </summary>
        private static string GetProposedText(TextBox tb, string newText)
        {
            // The selection is removed first, then newText is inserted at CaretIndex into what
            // remains.
            var s = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength);
            return s.Insert(tb.CaretIndex, newText);
        }

        /// <summary>
        /// Gets the text that would result from backspacing or deleting.
        /// </summary>
        private static string GetProposedText(TextBox tb, bool deleteToLeft)
        {
            // With no selection, Backspace removes the character before SelectionStart and Delete
            // the one at it. Backspace at position 0 or Delete at the end returns the text
            // unchanged. With a selection, either key removes exactly the selection.
            var result = tb.Text;
            var tbStart = tb.SelectionStart;
            var tbLength = tb.SelectionLength;
            if (0 == tbLength)
            {
                var index = deleteToLeft ? tbStart - 1 : tbStart;
                if (index < 0 || index >= result.Length)
                {
                    return result;
                }

                result = result.Remove(index, 1);
            }
            else
            {
                result = result.Remove(tbStart, tbLength);
            }

            return result;
        }

        /// <summary>
        /// Depends on m_regex, which the constructor sets.
        /// </summary>
        private bool IsMatch(string text)
        {
            return m_regex.IsMatch(text);
        }

        #endregion // Text Input

        #region Spin

        /// <summary>
        /// Spinner events are dropped while AllowSpin is false, so the virtual OnSpin runs only
        /// when spinning is allowed.
        /// </summary>
        private void Spinner_Spin(object sender, Microsoft.Windows.Controls.SpinEventArgs e)
        {
            if (AllowSpin)
            {
                OnSpin(e);
            }
        }

        /// <summary>
        /// Called when the user spins the <see cref="Spinner"/>.
        /// </summary>
        /// <param name="e">A <see cref="SpinEventArgs"/> that contains the event data.</param>
        protected virtual void OnSpin(Microsoft.Windows.Controls.SpinEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Any direction other than Increase or Decrease is ignored.
            switch (e.Direction)
            {
                case Microsoft.Windows.Controls.SpinDirection.Increase:
                    IncrementValue();
                    break;
                case Microsoft.Windows.Controls.SpinDirection.Decrease:
                    DecrementValue();
                    break;
            }
        }

        private void IncrementValue()
        {
            UpdateValue(Increment);
        }

        private void DecrementValue()
        {
            UpdateValue(-Increment);
        }

        /// <summary>
        /// The new Value goes through CoerceCurrentValue, so stepping past a limit stops at it:
        /// Value 9.5 with Increment 1 and Maximum 10 gives 10.5, coerced to 10.
        /// </summary>
        private void UpdateValue(double delta)
        {
            this.Value += delta;
        }

        #endregion // Spin

        /// <summary>
        /// Picks the input pattern from the sign limits and IntegersOnly, then reformats the text.
        /// With Minimum 0, no Maximum and IntegersOnly, negatives are barred, so slot 2|1 = 3 is
        /// chosen and only an optional plus and digits are accepted.
        /// </summary>
        private void UpdateRegularExpression()
        {
            // We only allow negative values if the minimum value is not set or is less than 0.0
            var allowNeg = (null == Minimum || Minimum.Value < 0.0);

            // We only allow positive values if the maximum value is not set or is greater than or equal to 0.0
            var allowPos = (null == Maximum || Maximum.Value >= 0.0);

            m_regex = GetRegularExpression(allowNeg, allowPos, IntegersOnly);
            UpdateTextBoxText();
        }

        /// <summary>
        /// Gets a regular expression that can be used to match TextBox input.
        /// </summary>
        private static Regex GetRegularExpression(bool allowNegative, bool allowPositive, bool integersOnly)
        {
            // The first request for a flag combination creates its Regex and stores it; later
            // requests with the same flags, from any instance, reuse it.
            var index = GetIndex(allowNegative, allowPositive, integersOnly);
            var regex = s_regexes[index];
            if (null == regex)
            {
                regex = CreateRegularExpression(allowNegative, allowPositive, integersOnly);
                s_regexes[index] = regex;
            }

            return regex;
        }

        /// <summary>
        /// Creates a regular expression that can be used to match TextBox input.
        /// </summary>
        private static Regex CreateRegularExpression(bool allowNegative, bool allowPositive, bool integersOnly)
        {
            // Every pattern accepts a lone sign, the patterns allowing positives also accept empty
            // text, and non-integer patterns accept forms like 1. or .5, so partly typed numbers
            // pass. A whole part may not start with 0 unless it is just 0. Negative-only patterns
            // demand a leading minus, so with Maximum -1 the sign can never be deleted.
            if (allowNegative && allowPositive && integersOnly)
            {
                return new Regex(@"^[-+]?(0?|[1-9][0-9]*)$");
            }
            else if (allowNegative && allowPositive)
            {
                return new Regex(@"^[-+]?((0?|[1-9][0-9]*)|(0?|[1-9][0-9]*)\.[0-9]*)$");
            }
            else if (allowNegative && integersOnly)
            {
                return new Regex(@"^-(0?|[1-9][0-9]*)$");
            }
            else if (allowNegative)
            {
                return new Regex(@"^-((0?|[1-9][0-9]*)|(0?|[1-9][0-9]*)\.[0-9]*)$");
            }
            else if (allowPositive && integersOnly)
            {
                return new Regex(@"^[+]?(0?|[1-9][0-9]*)$");
            }
            else if (allowPositive)
            {
                return new Regex(@"^[+]?((0?|[1-9][0-9]*)|(0?|[1-9][0-9]*)\.[0-9]*)$");
            }
            else
            {
                // Reached only when both sign flags are false, that is, Minimum at least 0
                // together with Maximum below 0.
                throw new InvalidOperationException("The number must be allowed to be either negative or positive or both, but not neither.");
            }
        }

        /// <summary>
        /// Packs the flags into a slot from 0 to 7: allowNegative adds 4, allowPositive 2 and
        /// integersOnly 1. For example, both signs allowed without integer mode gives 6.
        /// </summary>
        private static int GetIndex(bool allowNegative, bool allowPositive, bool integersOnly)
        {
            var index = 0;

            if (allowNegative)
            {
                index |= 4;
            }

            if (allowPositive)
            {
                index |= 2;
            }

            if (integersOnly)
            {
                index |= 1;
            }

            return index;
        }

        /// <summary>
        /// Uses the format "0" in integer mode in place of FormatString, and invariant culture in
        /// both modes so SetValueFromText can read the text back. Does nothing until a template has
        /// supplied the text box.
        /// </summary>
        private void UpdateTextBoxText()
        {
            var tb = TextBox;
            if (null != tb)
            {
                tb.Text = this.Value.ToString(IntegersOnly ? "0" : FormatString, CultureInfo.InvariantCulture);
            }
        }

        #endregion // Implementation
    }
}

/*
 * Lets a user type a regular expression, choose four RegexOptions through boolean dependency
 * properties, and test it against sample text shown in the template. The Test button runs Analyse,
 * which builds the Regex through Create, counts matches into the read-only MatchCount, and
 * optionally writes the replaced text. It then rebuilds the matches ListView with one column per
 * capturing group. Each template part is looked up on demand and skipped when absent. SetRegex
 * loads an existing Regex into the pattern and option properties, and Create turns them back into
 * a Regex.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using DALLETRA.WpfCommon;

namespace DALLETRA.CustomControlLibrary
{
    [TemplatePartAttribute(Name = "PART_TestText", Type = typeof(TextBox))]
    [TemplatePartAttribute(Name = "PART_TestButton", Type = typeof(Button))]
    [TemplatePartAttribute(Name = "PART_MatchesListView", Type = typeof(ListView))]
    [TemplatePart(Name = "PART_PatternText", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_ReplacedText", Type = typeof(TextBox))]
    public class RegexBuilder : Control
    {
        /// <summary>
        /// Only RegexPattern gets a coerce callback. The booleans default to false, and
        /// ReplacementText defaults to null.
        /// </summary>
        static RegexBuilder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RegexBuilder), new FrameworkPropertyMetadata(typeof(RegexBuilder)));
            IgnoreCaseProperty = DependencyProperty.Register("IgnoreCase", typeof(bool), typeof(RegexBuilder));
            CultureInvariantProperty = DependencyProperty.Register("CultureInvariant", typeof(bool), typeof(RegexBuilder));
            SingleLineProperty = DependencyProperty.Register("SingleLine", typeof(bool), typeof(RegexBuilder));
            MultiLineProperty = DependencyProperty.Register("MultiLine", typeof(bool), typeof(RegexBuilder));
            ReplaceProperty = DependencyProperty.Register("Replace", typeof(bool), typeof(RegexBuilder));
            FrameworkPropertyMetadata fwm = new FrameworkPropertyMetadata(string.Empty, null, CoerceRegexPattern);
            RegexPatternProperty = DependencyProperty.Register("RegexPattern", typeof(string), typeof(RegexBuilder), fwm);
            ReplacementTextProperty = DependencyProperty.Register("ReplacementText", typeof(string), typeof(RegexBuilder));
            MatchCountKey = DependencyProperty.RegisterReadOnly("MatchCount", typeof(int), typeof(RegexBuilder), null);
            MatchCountProperty = MatchCountKey.DependencyProperty;
        }

        private static object CoerceRegexPattern(DependencyObject sender, object value)
        {
            // Keeps RegexPattern non-null, since the Regex constructor used in Create throws on a
            // null pattern.
            if (value == null)
            {
                value = string.Empty;
            }
            return value;
        }

        public RegexBuilder()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both steps need the template parts, so they run here rather than in the constructor;
            // the Click handler goes on whatever PART_TestButton the current template holds.
            SubscribeToButtonEvents();
            FocusExpressionTextBox();
        }
                

        private void FocusExpressionTextBox()
        {
            TextBox tb = this.ExpressionText;
            if (tb != null)
            {
                tb.FocusWhenAble();
            }
        }

        /// <summary>
        /// A null argument leaves every property unchanged. Only the pattern and the four options
        /// that have matching properties are copied; others such as Compiled are dropped, and
        /// Replace and ReplacementText keep their values.
        /// </summary>
        public void SetRegex(Regex regex)
        {
            if (regex == null)
            {
                return;
            }
            // Regex.ToString returns the pattern the Regex was built from.
            this.RegexPattern = regex.ToString();
            RegexOptions regexOptions = regex.Options;
            this.IgnoreCase = IncludesOption(regexOptions, RegexOptions.IgnoreCase);
            this.CultureInvariant = IncludesOption(regexOptions, RegexOptions.CultureInvariant);
            this.SingleLine = IncludesOption(regexOptions, RegexOptions.Singleline);
            this.MultiLine = IncludesOption(regexOptions, RegexOptions.Multiline);
        }

        private bool IncludesOption(RegexOptions options, RegexOptions option)
        {
            // True only when every bit of option is set in options; IgnoreCase | Multiline
            // includes Multiline but not Singleline.
            bool includes = ((options & option) == option);
            return includes;
        }

        protected TextBox ExpressionText
        {
            get 
            { 
                TextBox tb = this.GetTemplateChild("PART_PatternText") as TextBox;
                return tb;
            }
        }

        protected Button TestButton
        {
            get
            {
                Button b = GetTemplateChild("PART_TestButton") as Button;
                return b;
            }
        }

        protected TextBox TestTextBox
        {
            get
            {
                TextBox tb = GetTemplateChild("PART_TestText") as TextBox;
                return tb;
            }
        }

        protected TextBox ReplacedTextBox
        {
            get
            {
                TextBox tb = GetTemplateChild("PART_ReplacedText") as TextBox;
                return tb;
            }
        }

        protected ListView MatchesListView
        {
            get
            {
                ListView lv = GetTemplateChild("PART_MatchesListView") as ListView;
                return lv;
            }
        }

        private void SubscribeToButtonEvents()
        {
            Button b = this.TestButton;
            if (b != null)
            {
                b.Click += TestButton_Click;
            }
        }

        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            Analyse();
        }

        /// <summary>
        /// A worked run: pattern (\d+), replacement &lt;$1&gt;, Replace true and test text a12b3
        /// give MatchCount 2, replaced text a&lt;12&gt;b&lt;3&gt;, and rows for 12 at position 1
        /// and 3 at position 4. Derived controls can override this method.
        /// </summary>
        protected virtual void Analyse()
        {
            Regex r = this.Create();
            if (r == null)
            {
                // An invalid pattern stops here, leaving MatchCount, the replaced text and the
                // matches list from the previous run as they were.
                MessageBox.Show("There is an error in the regular expression", "Regular Expression", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string testText = GetTestText();
            MatchCollection mc = r.Matches(testText);
            MatchCount = mc.Count;
            string repText = ReplacementText;
            // With Replace off or ReplacementText still null, the replaced-text box is cleared
            // rather than left showing an earlier result.
            if ((Replace) && (repText != null))
            {
                string outText = r.Replace(testText, repText);
                this.SetReplacedText(outText);
            }
            else
            {
                SetReplacedText(string.Empty);
            }
            DisplayMatches(r, mc);
        }

        private void SetReplacedText(string replacedText)
        {
            TextBox tb = this.ReplacedTextBox;
            if (tb != null)
            {
                tb.Text = replacedText;
            }
        }

        private string GetTestText()
        {
            TextBox tb = this.TestTextBox;
            if (tb != null)
            {
                return tb.Text;
            }
            return string.Empty;
        }

        private void DisplayMatches(Regex r, MatchCollection mc)
        {
            ListView lv = this.MatchesListView;
            if (lv == null)
            {
                return;
            }
            // Columns are rebuilt on every run because the number of groups depends on the
            // pattern.
            string[] groupColumnNames = GetGroupColumnNames(r);
            MatchData[] data = GetMatchData(mc);
            GridView view = CreateGridView(groupColumnNames);
            lv.ItemsSource = data;
            lv.View = view;
        }

        

        private static GridView CreateGridView(string[] groupColumnNames)
        {
            GridView view = new GridView();
            GridViewColumnCollection cols = view.Columns;
            AddColumn(cols, Pad("Match"), "Match");
            AddColumn(cols, Pad("Position"), "Position");
            AddColumn(cols, Pad("Length"), "Length");
           
            // Column i binds to element i of MatchData.Groups, which GetGroupMatches fills from
            // group number i+1, the group after the whole match.
            for (int i = 0, n = groupColumnNames.Length; i < n; i++)
            {
                string groupHeader = GetGroupName(groupColumnNames, i);
                AddColumn(cols, groupHeader, string.Format("Groups[{0}]", i));
            }
            return view;
        }

        private static string GetGroupName(string[] groupColumnNames, int i)
        {
            int j = i + 1;
            // GetGroupNames lists unnamed groups by their number, so a name equal to i+1 marks an
            // unnamed group and gets the header Group n; for (a)(?<x>b) the names 0, 1, x give
            // headers Group 1 and x.
            string groupHeader = (groupColumnNames[i] == j.ToString()) ? string.Format("Group {0}", j) : groupColumnNames[i]; 
            return Pad(groupHeader);
        }

        private static string Pad(string value)
        {
            // Two spaces on each side make the header wider than its text.
            return string.Format("  {0}  ", value);
        }
        
        private static void AddColumn(GridViewColumnCollection collection, string columnHeader, string columnBindingFieldName)
        {
            GridViewColumn col = CreateColumn(columnHeader, columnBindingFieldName);
            collection.Add(col);
        }

        private static GridViewColumn CreateColumn(string header, string bindingFieldName)
        {
            GridViewColumn col = new GridViewColumn() { Header = header, DisplayMemberBinding = new System.Windows.Data.Binding(bindingFieldName) };
            return col;
        }

        private string[] GetGroupColumnNames(Regex r)
        {
            // Name 0 is the whole match, already shown in the Match, Position and Length columns,
            // so it is left out.
            string[] groupNames = r.GetGroupNames();
            int length = groupNames.Length;
            if (length == 0)
            {
                return new string[] {};
            }
            string[] columnNames = new string[length - 1];
            Array.Copy(groupNames, 1, columnNames, 0, columnNames.Length);
            return columnNames;
        }

        /// <summary>
        /// Row object for the matches ListView; the column bindings find these members by property
        /// name, so renaming one leaves its column blank.
        /// </summary>
        struct MatchData
        {
            public string Match { get; set; }
            public int Position { get; set; }
            public int Length { get; set; }
            public string[] Groups { get; set; }
        }

        private MatchData[] GetMatchData(MatchCollection mc)
        {
            int n = mc.Count;
            MatchData[] data = new MatchData[n];
            for (int i = 0; i < n; i++)
            {
                Match m = mc[i];
                GroupCollection groups = m.Groups;
                // Group 0 of each Match spans the whole match.
                Group group0 = groups[0];
                data[i] = new MatchData() { Match = group0.Value, Position = group0.Index, Length = group0.Length, Groups = GetGroupMatches(groups)};
            }
            return data;
        }

        private string[] GetGroupMatches(GroupCollection gc)
        {
            // Skips group 0; a group that took no part in the match contributes an empty string.
            int count = gc.Count - 1;
            string[] matches = new string[count];
            for (int i = 0; i < count; i++)
            {
                matches[i] = gc[i + 1].Value;
            }
            return matches;
        }

        #region Dependency Property Members

        public static readonly DependencyProperty IgnoreCaseProperty;
        public static readonly DependencyProperty CultureInvariantProperty;
        public static readonly DependencyProperty SingleLineProperty;
        public static readonly DependencyProperty MultiLineProperty;
        public static readonly DependencyProperty ReplaceProperty;
        public static readonly DependencyProperty RegexPatternProperty;
        public static readonly DependencyProperty ReplacementTextProperty;

        public bool IgnoreCase
        {
            get { return (bool)GetValue(IgnoreCaseProperty); }
            set { SetValue(IgnoreCaseProperty, value); }
        }

        public bool CultureInvariant
        {
            get { return (bool)GetValue(CultureInvariantProperty); }
            set { SetValue(CultureInvariantProperty, value); }
        }

        public bool SingleLine
        {
            get { return (bool)GetValue(SingleLineProperty); }
            set { SetValue(SingleLineProperty, value); }
        }

        public bool MultiLine
        {
            get { return (bool)GetValue(MultiLineProperty); }
            set { SetValue(MultiLineProperty, value); }
        }

        public bool Replace
        {
            get { return (bool)GetValue(ReplaceProperty); }
            set { SetValue(ReplaceProperty, value); }
        }

        public string RegexPattern
        {
            get { return (string)GetValue(RegexPatternProperty); }
            set { SetValue(RegexPatternProperty, value); }
        }

        public string ReplacementText
        {
            get { return (string)GetValue(ReplacementTextProperty); }
            set { SetValue(ReplacementTextProperty, value); }
        }

        /// <summary>
        /// Only the private key can write MatchCount, so bindings and outside code can read it
        /// while Analyse alone sets it.
        /// </summary>
        private static readonly DependencyPropertyKey MatchCountKey;
        private static readonly DependencyProperty MatchCountProperty;

        public int MatchCount
        {
            get { return (int)GetValue(MatchCountProperty); }
            private set { SetValue(MatchCountKey, value); }
        }

        #endregion

        /// <summary>
        /// Builds the options from the four flags alone; IgnoreCase and MultiLine set give
        /// IgnoreCase | Multiline, and with none set the result is RegexOptions.None.
        /// </summary>
        public RegexOptions GetRegexOptions()
        {
            RegexOptions regexOptions = RegexOptions.None;
            if (this.IgnoreCase)
            {
                regexOptions |= RegexOptions.IgnoreCase;
            }
            if (this.CultureInvariant)
            {
                regexOptions |= RegexOptions.CultureInvariant;
            }
            if (this.SingleLine)
            {
                regexOptions |= RegexOptions.Singleline;
            }
            if (this.MultiLine)
            {
                regexOptions |= RegexOptions.Multiline;
            }
            return regexOptions;
        }

        /// <summary>
        /// Returns null instead of throwing when construction fails on any exception, for instance
        /// an unbalanced parenthesis; Analyse reports that null with a message box.
        /// </summary>
        public Regex Create()
        {
            Regex r;
            try
            {
                RegexOptions ro = GetRegexOptions();
                r = new Regex(this.RegexPattern, ro);
            }
            catch
            {
                r = null;
                // Invalid regular expression
            }
            return r;
        }
    }
}

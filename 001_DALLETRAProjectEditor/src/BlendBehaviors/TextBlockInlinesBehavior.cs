using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;

namespace DALLETRA.ProjectEditor.BlendBehaviors {
    /// <summary>
    /// This behavior can be used on TextBlocks to add the Inlines that are placed in the InlinesList1, or InlinesList2.
    /// This behavior is needed because Inlines cannot be databound as they are not a DependencyProperty.
    /// </summary>
    internal sealed class TextBlockInlinesBehavior : Behavior<TextBlock>
    {
        /// <summary>
        /// Determines whether or not to use the first or the second list of Inlines
        /// </summary>
        public static readonly DependencyProperty UseList1Property = DependencyProperty.Register("UseList1", typeof(bool), typeof(TextBlockInlinesBehavior));

        /// <summary>
        /// Constructor
        /// </summary>
        public TextBlockInlinesBehavior() : base()
        {
        }
        
        /// <summary>
        /// The list of Inlines to use when UseList1 is true
        /// </summary>
        public IList InlinesList1 { get; set; }
        
        /// <summary>
        /// The list of Inlines to use when UseList1 is false
        /// </summary>
        public IList InlinesList2 { get; set; }

        /// <summary>
        /// Determines whether or not to use the first or the second list of Inlines
        /// </summary>
        public bool UseList1
        {
            get { return (bool)GetValue(UseList1Property); }
            set { SetValue(UseList1Property, value); }
        }

        /// <summary>
        /// Is called when the behavior is attached
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            //Inlines can only be added once the containing TextBlock has loaded.
            RoutedEventHandler eventHandler = null;
            // The handler is declared before it is assigned so the lambda can unsubscribe itself,
            // which makes the inlines get added on the first Loaded only and not again if the
            // TextBlock is unloaded and reloaded.
            eventHandler = (s, e) =>
                           {
                               // UseList1 is read once, at load time, so changing it later does
                               // not swap the inlines already added.
                               AddInlines(UseList1 ? InlinesList1 : InlinesList2);
                               this.AssociatedObject.Loaded -= eventHandler;
                           };
            this.AssociatedObject.Loaded += eventHandler;
        }

        /// <summary>
        /// Adds an IEnumerable type collection of Inlines to the TextBlock's Inlines list.
        /// </summary>
        /// <param name="inlinesList">The list of Inlines to add</param>
        private void AddInlines(IList inlinesList)
        {
            // A null list leaves the TextBlock's existing content as it is.
            if (inlinesList == null)
            {
                return;
            }

            InlineCollection inlines = AssociatedObject.Inlines;
            // Entries that are not Inline objects are skipped without error, and the rest are
            // appended in list order after any inlines the TextBlock already has.
            foreach (var inlineName in inlinesList.OfType<Inline>())
            {
                inlines.Add(inlineName);
            }
        }
    }
}

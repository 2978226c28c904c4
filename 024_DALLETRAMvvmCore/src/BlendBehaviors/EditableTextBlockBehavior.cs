using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using DALLETRA.MvvmCore;
using System.Windows.Interactivity;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    /// <summary>
    /// A single click on an already selected TextBlock, with no second click within 500 ms, opens
    /// an adorner editor. IsEditing reflects that state and can also open or close the editor from
    /// a binding.
    /// </summary>
    public class EditableTextBlockBehavior : Behavior<TextBlock>
    {
        //
        //  Dependency Properties
        //
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                "IsSelected",
                typeof(bool),                                   // type of the property
                typeof(EditableTextBlockBehavior),              // type of the owner of the property
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register(
                "IsEnabled",
                typeof(bool),                                   // type of the property
                typeof(EditableTextBlockBehavior),              // type of the owner of the property
                new PropertyMetadata(true));


        /// <summary>
        /// The editor width is the larger of this value and the label's rendered width. With the
        /// default of 30, a label 12 wide gets an editor 30 wide.
        /// </summary>
        public static readonly DependencyProperty MinWidthProperty =
            DependencyProperty.Register(
                "MinWidth",
                typeof(double),                                 // type of the property
                typeof(EditableTextBlockBehavior),              // type of the owner of the property
                new PropertyMetadata(30d));


        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register(
                "IsEditing",
                typeof(bool),                                   // type of the property
                typeof(EditableTextBlockBehavior),              // type of the owner of the property
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnIsEditingPropertyChanged)));

        private static void OnIsEditingPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs args)
        {
            EditableTextBlockBehavior etb = d as EditableTextBlockBehavior;
            // Setting IsEditing from outside opens or closes the editor through this callback.
            if ((bool)args.NewValue)
            {
                etb.EnterEditMode();
            }
            else
            {
                etb.ExitEditMode();
            }
        }

        public EditableTextBlockBehavior()
        {
        }

        /// <summary>
        /// Read on mouse down. A click on a label that was not yet selected never opens the editor.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        #region Behavior Overridden Methods

        /// <summary>
        /// Hook up an event listener on the TextBlock.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += TextBlock_MouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp += TextBlock_MouseLeftButtonUp;

            // Check if something wants to enable edit mode before we are attached.
            if (m_enterEditModeWhenAble)
            {
                // The flag is cleared before EnterEditMode, so the pending request is served only
                // once.
                m_enterEditModeWhenAble = false;
                EnterEditMode();
            }
        }

        /// <summary>
        /// Remove the event listener on the TextBlock as 
        /// we won't be needing it anymore.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= TextBlock_MouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp -= TextBlock_MouseLeftButtonUp;
        }

        #endregion Behavior Overridden Methods

        #region Event Handlers

        /// <summary>
        /// Check to see if it is a double click.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Remembers whether the label was unselected before this click. Such a click only
            // selects it.
            m_selectedOnThisMouseClick = !IsSelected;

            // A double click stops any pending timer, so the first click of the pair cannot open
            // the editor.
            if (e.ClickCount >= 2)
            {
                m_doubleClicked = true;
                DisposeOfTimer();
            }
        }

        /// <summary>
        /// If the item wasn't just selected and it wasn't a double click, then go
        /// into edit mode.
        /// </summary>
        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The DispatcherTimer constructor that takes a handler starts the timer at once.
                // It ticks after 500 ms unless a double click or EnterEditMode stops it first.
                if (!m_doubleClicked && !m_selectedOnThisMouseClick && IsEnabled)
                {
                    // Handle single-click selection change first because if the
                    // selection of the item is changing then we don't want to go
                    // into edit mode.
                    DisposeOfTimer();
                    m_clickWaitTimer = new DispatcherTimer(
                        new TimeSpan(0, 0, 0, 0, 500),
                        DispatcherPriority.Background,
                        MouseClickWaitTimer_Tick,
                        Dispatcher.CurrentDispatcher);
                }
                else
                {
                    // Just in case the user already selected it and then
                    // single clicked one more time to go into edit mode.
                    DisposeOfTimer();
                }
            }
            finally
            {
                // Both flags are reset on every mouse up, so each click is judged on its own.
                m_selectedOnThisMouseClick = false;
                m_doubleClicked = false;
            }
        }

        /// <summary>
        /// Clean up the timer, as we don't need it anymore.
        /// </summary>
        private void DisposeOfTimer()
        {
            if (m_clickWaitTimer != null)
            {
                m_clickWaitTimer.Stop();
                // Tick is unhooked as well as stopped, so the dropped timer holds no reference
                // back to this behaviour.
                m_clickWaitTimer.Tick -= MouseClickWaitTimer_Tick;
                m_clickWaitTimer = null;
            }
        }

        /// <summary>
        /// Initialize the editing mode and adorner layer.
        /// </summary>
        void MouseClickWaitTimer_Tick(object sender, EventArgs e)
        {
            // The timer fires only once, because EnterEditMode disposes of it first.
            EnterEditMode();
        }

        /// <summary>
        /// Enter edit mode by creating and displaying an adorner
        /// on top of the TextBlock.
        /// </summary>
        private void EnterEditMode()
        {
            // Setting IsEditing below re-enters here through the property callback. This flag
            // makes that call do nothing, so only one adorner is created.
            if (m_editModeSetInternally)
            {
                // Don't do anything as a behaviour is setting edit mode internally...
                return;
            }

            DisposeOfTimer();

            TextBlock tb = AssociatedObject;
            // With no TextBlock yet, the request waits for OnAttached.
            if (tb == null)
            {
                // Behaviour hasn't been attached yet.
                // So just set this to true so it can
                // be attached and will enter edit mode only.
                m_enterEditModeWhenAble = true;
            }
            else
            {
                RoutedEventHandler handler = null;
                // RenderSize and the adorner layer are only usable once the TextBlock is loaded,
                // so creation waits for Loaded when needed.
                handler = (s, e) =>
                    {
                        // Create adorner only when text block is loaded.
                        double width = Math.Max(tb.RenderSize.Width, MinWidth);
                        m_adorner = new EditableTextBlockAdorner(
                            tb, AdornerLayer.GetAdornerLayer(tb), width);
                        m_adorner.Commit += Adorner_Commit;
                        m_adorner.Cancel += Adorner_Cancel;
                        try
                        {
                            m_editModeSetInternally = true;
                            IsEditing = true;
                        }
                        finally
                        {
                            m_editModeSetInternally = false;
                            // The handler removes itself so that a later Loaded does not create a
                            // second adorner. When it was called directly and never added, the
                            // removal does nothing.
                            tb.Loaded -= handler;
                        }
                    };

                if (tb.IsLoaded)
                {
                    handler.Invoke(null, null);
                }
                else
                {
                    tb.Loaded += handler;
                }
            }
        }

        /// <summary>
        /// Track changes for media name.  We only need to handle if the
        /// edit commit is clicked.
        /// </summary>
        void Adorner_Commit(object sender, EventArgs e)
        {
            // The text is read first because ExitEditMode discards the adorner.
            string text = m_adorner.Text;
            ExitEditMode();
            AssociatedObject.Text = text;
        }

        /// <summary>
        /// Exits edit mode.  Not sure if this is what is "normally"
        /// done for cancel, but it works.
        /// </summary>
        void Adorner_Cancel(object sender, EventArgs e)
        {
            ExitEditMode();
        }

        /// <summary>
        /// Removes the adorner and exits edit mode.
        /// </summary>
        private void ExitEditMode()
        {
            RemoveAdorner();
            // Setting IsEditing to false calls ExitEditMode again through the callback. The null
            // check in RemoveAdorner makes that second pass harmless, and an unchanged value
            // raises no further callback.
            IsEditing = false;
        }

        /// <summary>
        /// Removes the adorner from the <see cref="AdornerLayer">Adorner Layer</see>
        /// associated with the <see cref="TextBlock" />.
        /// </summary>
        private void RemoveAdorner()
        {
            if (m_adorner != null)
            {
                m_adorner.Remove();
                // Unhooked so that a removed adorner cannot raise Commit or Cancel into this
                // behaviour.
                m_adorner.Commit -= Adorner_Commit;
                m_adorner.Cancel -= Adorner_Cancel;
                m_adorner = null;
            }
        }

        #endregion Event Handlers

        #region Private Fields

        /// <summary>
        /// Indicates whether or not the TextBlock has been single-clicked
        /// but not selected yet.
        /// </summary>
        private bool m_selectedOnThisMouseClick;

        /// <summary>
        /// Indicates whether or not the TextBlock has been double clicked.
        /// This is important so we don't enter edit mode during a 
        /// double-click.
        /// </summary>
        private bool m_doubleClicked;

        /// <summary>
        /// A timer used to determine whether or not to enter edit mode.
        /// </summary>
        private DispatcherTimer m_clickWaitTimer;

        /// <summary>
        /// A flag for the behavior to know if it should enter edit mode
        /// when it is eventually attached.  It needs to know this
        /// information in case edit mode is attempted before this
        /// behaviour is attached to the text block.
        /// </summary>
        private bool m_enterEditModeWhenAble;

        private EditableTextBlockAdorner m_adorner;

        private bool m_editModeSetInternally;

        #endregion Private Fields
    }
}

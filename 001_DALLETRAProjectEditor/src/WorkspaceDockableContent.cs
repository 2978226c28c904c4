/*
 * Extends AvalonDock's DockableContent with bindable IsOpen, IsActive and IsDocument flags that
 * link the pane's docking state to bound data. Setting IsOpen shows or closes the pane, waiting
 * until it is loaded or managed, and hiding the pane clears IsOpen. Setting IsActive true
 * activates the pane, and activation changes from the base class flow back into IsActive.
 * IsDocument reports whether the state is Document.
 */
using System.Windows;
using System.Windows.Controls;
using AvalonDock;

namespace DALLETRA.ProjectEditor
{
    public class WorkspaceDockableContent : DockableContent
    {
        /// <summary>
        /// All three properties are registered once in the static constructor and bind two-way by
        /// default, so changes made by docking reach a bound source without Mode=TwoWay.
        /// </summary>
        static WorkspaceDockableContent()
        {
            IsOpenProperty = DependencyProperty.Register("IsOpen",
                typeof(bool), typeof(WorkspaceDockableContent),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnIsOpenChanged));

            IsActiveProperty = DependencyProperty.Register("IsActive",
                typeof(bool), typeof(WorkspaceDockableContent),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnIsActiveChanged));

            IsDocumentProperty = DependencyProperty.Register("IsDocument",
                typeof(bool), typeof(WorkspaceDockableContent),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        }

		#region IsOpen Property

	    public static readonly DependencyProperty IsOpenProperty;

        private static void OnIsOpenChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            var wdc = depObj as WorkspaceDockableContent;

            // The handler is declared before its lambda is assigned so the lambda can remove
            // itself from Loaded after running once.
            RoutedEventHandler handler = null;

            if ((bool)args.NewValue)
                handler = (s, e) =>
                {
                    wdc.Show();
                    wdc.Loaded -= handler;
                };
            else
                handler = (s, e) =>
                {
                    wdc.Close();
                    wdc.Loaded -= handler;
                };

            // A pane already loaded or attached to a manager is shown or closed at once; otherwise
            // the action waits for the first Loaded event, as when IsOpen is set true in XAML
            // before loading.
            if (wdc.IsLoaded || wdc.Manager != null)
                handler(null, null);
            else
                wdc.Loaded += handler;
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        } //IsOpen

        /// <summary>
        /// Keeps IsOpen in step when the pane is hidden; IsOpen becomes false only if the base hide
        /// returns true.
        /// </summary>
        public override bool Hide()
        {
            var result = base.Hide();
            if (result)
                IsOpen = false;
            return result;
        } //Hide

        #endregion //IsOpen Property

        #region IsActive Property

		public static readonly DependencyProperty IsActiveProperty;

        /// <summary>
        /// Only a change to true calls Activate; setting false does not deactivate the pane.
        /// </summary>
        private static void OnIsActiveChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            var wdc = depObj as WorkspaceDockableContent;

            if ((bool)args.NewValue)
                wdc.Activate();
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        } //IsActive

        /// <summary>
        /// Copies AvalonDock's active-content flag into IsActive so a bound source sees activation
        /// done by the user.
        /// </summary>
        protected override void OnIsActiveContentChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsActiveContentChanged(e);
            IsActive = IsActiveContent;
        } //OnIsActiveContentChanged

        /// <summary>
        /// Does the same for the active-document flag, so IsActive follows whichever of the two
        /// base flags changed last.
        /// </summary>
        protected override void OnIsActiveDocumentChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsActiveDocumentChanged(e);
            IsActive = IsActiveDocument;
        } //OnIsActiveDocumentChanged

        #endregion //IsActive Property

        #region IsDocument Property

        public static readonly DependencyProperty IsDocumentProperty;

        public bool IsDocument
        {
            get { return (bool)GetValue(IsDocumentProperty); }
            set { SetValue(IsDocumentProperty, value); }
        } //IsDocument

        /// <summary>
        /// IsDocument has no change callback, so setting it from a binding does not move the pane;
        /// it only reports the new state.
        /// </summary>
        protected override void OnStateChanged(DockableContentState oldState, DockableContentState newState)
        {
            base.OnStateChanged(oldState, newState);

            IsDocument = newState == DockableContentState.Document;
        } //OnStateChanged

        #endregion //IsDocument Property
    }
}

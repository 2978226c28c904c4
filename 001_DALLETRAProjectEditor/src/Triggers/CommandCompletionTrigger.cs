using Cinch;
using System.Windows;
using System.Windows.Interactivity;

namespace DALLETRA.ProjectEditor.Triggers
{
    /// <summary>
    ///     Trigger which listens for the command completion of an <see cref="ICompletionAwareCommand"/>.
    /// </summary>
    public class CommandCompletionTrigger : TriggerBase<FrameworkElement>
    {
        #region Dependency property declarations.

        /// <summary>
        ///     Dependency property for the <see cref="ICompletionAwareCommand"/> that triggers actions in attachment.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICompletionAwareCommand), typeof(CommandCompletionTrigger), null);

        #endregion

        #region Public properties

        /// <summary>
        ///     Gets or sets the associated Command that this trigger subscribes to.
        /// </summary>
        public ICompletionAwareCommand Command
        {
            get { return (ICompletionAwareCommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        #endregion

        #region Trigger configuration overrides

        /// <summary>
        /// Called after the trigger is attached to an AssociatedObject.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Subscribe right away if the element has already been loaded.
            if (this.AssociatedObject.IsLoaded)
            {
                this.Subscribe();
            }

            // Loaded can fire again after Unloaded, so the subscription follows each load/unload
            // cycle.
            this.AssociatedObject.Loaded += this.AssociatedObject_Loaded;
            this.AssociatedObject.Unloaded += this.AssociatedObject_Unloaded;
        }

        /// <summary>
        /// Called when the trigger is being detached from its AssociatedObject, but before it has actually occurred.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
            this.AssociatedObject.Unloaded -= this.AssociatedObject_Unloaded;
        }

        #endregion

        #region Event handling

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            this.Subscribe();
        }

        private void Subscribe()
        {
            // With no Command set at load time, nothing is subscribed and the actions never fire.
            if (this.Command != null)
            {
                this.Command.CommandCompleted += this.Command_Completed;
            }
        }

        /// <summary>
        /// Dropping the handler while unloaded stops the command from keeping this trigger and its
        /// element reachable. The next Loaded subscribes again.
        /// </summary>
        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.Command != null)
            {
                this.Command.CommandCompleted -= this.Command_Completed;
            }
        }

        /// <summary>
        /// The command's completion parameter is handed unchanged to every attached action.
        /// </summary>
        private void Command_Completed(object parameter)
        {
            this.InvokeActions(parameter);
        } 

        #endregion
    }
}

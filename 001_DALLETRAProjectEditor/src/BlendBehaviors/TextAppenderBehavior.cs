using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ProjectEditor.BlendBehaviors
{
    /// <summary>
    /// Appends the text an <see cref="ITextAppender"/> raises to the text box, on the text box's
    /// thread, and offers a command that clears the text box, to be handed to whoever clears it.
    /// </summary>
    public sealed class TextAppenderBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ITextAppender), typeof(TextAppenderBehavior),
                new PropertyMetadata(OnSourceChanged));

        public static readonly DependencyProperty ClearCommandProperty =
            DependencyProperty.Register("ClearCommand", typeof(ICommand), typeof(TextAppenderBehavior));

        public ITextAppender Source
        {
            get { return (ITextAppender)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ICommand ClearCommand
        {
            get { return (ICommand)GetValue(ClearCommandProperty); }
            set { SetValue(ClearCommandProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Replaces whatever ClearCommand held before attaching. Clearing goes through
            // Dispatch, so the command can be executed from any thread.
            ClearCommand = new RelayCommand(p => Dispatch(() => AssociatedObject.Clear()));
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // The old source is unsubscribed before the new one is subscribed, so a replaced
            // source stops feeding this text box and nothing is appended twice.
            var behavior = (TextAppenderBehavior)d;
            var oldSource = args.OldValue as ITextAppender;
            var newSource = args.NewValue as ITextAppender;
            if (oldSource != null)
                oldSource.TextAppended -= behavior.Source_TextAppended;
            if (newSource != null)
                newSource.TextAppended += behavior.Source_TextAppended;
        }

        private void Source_TextAppended(object sender, TextEventArgs e)
        {
            // Only the text is captured for the dispatched action, not the event args.
            string text = e.Text;
            Dispatch(() =>
            {
                TextBox textBox = AssociatedObject;
                // AssociatedObject is null once the behavior is detached, so text dispatched after
                // that is dropped.
                if (textBox != null)
                {
                    textBox.AppendText(text);
                    textBox.ScrollToEnd();
                }
            });
        }

        private void Dispatch(Action action)
        {
            // On the UI thread the action runs at once. From other threads BeginInvoke queues it
            // without waiting, so the thread raising TextAppended is not blocked by the UI.
            if (Dispatcher.CheckAccess())
                action();
            else
                Dispatcher.BeginInvoke(action);
        }
    }
}

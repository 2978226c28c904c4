// Stand-in for Cinch v2, written from DALLETRA's callers: the XAML action that turns an event into
// a command call, placed in an event trigger:
//   <i:EventTrigger EventName="MouseDoubleClick">
//     <cinch:EventToCommandTrigger Command="{Binding OpenCommand}" CommandParameter="{Binding}"/>
//   </i:EventTrigger>
// The command receives an EventToCommandArgs.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Cinch
{
    public class EventToCommandTrigger : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EventToCommandTrigger), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EventToCommandTrigger), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            ICommand command = Command;
            if (command == null)
                return;
            var args = new EventToCommandArgs(AssociatedObject, CommandParameter, parameter as EventArgs);
            if (command.CanExecute(args))
                command.Execute(args);
        }
    }
}

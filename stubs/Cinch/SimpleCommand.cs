// Stand-in for Cinch v2, written from DALLETRA's callers: a command that runs a delegate with its
// parameter and then reports completion. It can always execute; WPF requeries it as usual.
using System;
using System.Windows.Input;

namespace Cinch
{
    public class SimpleCommand<TCanExecute, TExecute> : ICommand, ICompletionAwareCommand
    {
        private readonly Action<TExecute> m_execute;

        public SimpleCommand(Action<TExecute> execute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            m_execute = execute;
        }

        public event Action<object> CommandCompleted;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            m_execute((TExecute)parameter);
            Action<object> completed = CommandCompleted;
            if (completed != null)
                completed(parameter);
        }
    }
}

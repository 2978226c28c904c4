using System;
using System.Windows.Input;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// A command that hands its parameter to delegates. Without a canExecute delegate it can always
    /// run. WPF asks CanExecute again whenever the CommandManager suggests a requery.
    /// </summary>
    public class RelayCommand : ICommand
    {
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            m_execute = execute;
            m_canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (m_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (m_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return m_canExecute == null || m_canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            m_execute(parameter);
        }

        private readonly Action<object> m_execute;
        private readonly Func<object, bool> m_canExecute;
    }
}

using System;
using System.Windows.Input;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// The view model behind a menu item. Its command runs ExecuteCommand when
    /// CanExecuteCommand allows; by default that asks CanExecuteCommandArbiter, which
    /// GetArbiter builds on first use (after the derived constructors have run) by decorating an
    /// arbiter that always allows.
    /// </summary>
    public abstract class MenuItemViewModelBase : MediatorViewModel
    {
        protected MenuItemViewModelBase(IMediator mediator)
            : base(mediator)
        {
            Command = new RelayCommand(ExecuteCommand, CanExecuteCommand);
        }

        protected MenuItemViewModelBase(ICommand command, IMediator mediator)
            : base(mediator)
        {
            Command = command;
        }

        public string Header
        {
            get { return m_header; }
            set { SetProperty(ref m_header, value, () => Header); }
        }

        public Key InputGestureKey
        {
            get { return m_inputGestureKey; }
            set { SetProperty(ref m_inputGestureKey, value, () => InputGestureKey); }
        }

        public ModifierKeys InputGestureModifierKeys
        {
            get { return m_inputGestureModifierKeys; }
            set { SetProperty(ref m_inputGestureModifierKeys, value, () => InputGestureModifierKeys); }
        }

        public bool IsCheckable
        {
            get { return m_isCheckable; }
            set { SetProperty(ref m_isCheckable, value, () => IsCheckable); }
        }

        public virtual bool IsChecked
        {
            get { return m_isChecked; }
            set { SetProperty(ref m_isChecked, value, () => IsChecked); }
        }

        public ICommand Command { get; private set; }

        /// <summary>
        /// Built once, on first use, from GetArbiter.
        /// </summary>
        public OperationExecutionArbiter CanExecuteCommandArbiter
        {
            get
            {
                if (m_arbiter == null)
                {
                    m_arbiter = GetArbiter(new DefaultOperationExecutionArbiter());
                }
                return m_arbiter;
            }
        }

        /// <summary>
        /// Overrides decorate the base arbiter with the conditions of their item.
        /// </summary>
        protected virtual OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return baseArbiter;
        }

        protected virtual void ExecuteCommand(object parameter)
        {
        }

        protected virtual bool CanExecuteCommand(object parameter)
        {
            return CanExecuteCommandArbiter.CanExecute(parameter);
        }

        /// <summary>
        /// An arbiter that listens to the mediator is disposed with the item.
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            var disposable = m_arbiter as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        private string m_header;
        private Key m_inputGestureKey;
        private ModifierKeys m_inputGestureModifierKeys;
        private bool m_isCheckable;
        private bool m_isChecked;
        private OperationExecutionArbiter m_arbiter;
    }
}

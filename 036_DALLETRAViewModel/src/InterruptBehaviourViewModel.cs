/*
 * Bindable wrapper around one IInterruptBehaviour. It keeps a local copy of the model's Enabled
 * flag and writes it back to the model when it changes. Its exclude command sends this view model
 * to mediator colleagues under "ExcludeInterruptBehaviour". Behaviour and mediator are required;
 * the display name is not checked.
 */
using System.ComponentModel;
using System.Windows.Input;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    internal sealed class InterruptBehaviourViewModel : ViewModelBase, IInterruptBehaviourViewModel
    {
        #region CTOR

        public InterruptBehaviourViewModel(IInterruptBehaviour behaviour, string displayName, IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(behaviour, "behaviour");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            InterruptBehaviour = behaviour;
            m_mediator = mediator;
            DisplayName = displayName;
            ExcludeCommand = new RelayCommand(ExecuteExcludeCommand);
        }

        #endregion

        #region Properties

        public IInterruptBehaviour InterruptBehaviour
        {
            get
            {
                return m_interruptBehaviour;
            }
            private set
            {
                m_interruptBehaviour = value;
                // Setting the behaviour immediately loads its Enabled flag.
                Refresh();
            }
        }

        public void Refresh()
        {
            // Going through the Enabled setter means a differing model value is written straight
            // back to the model. For example, a fresh instance (false) reading true pushes true
            // back.
            Enabled = InterruptBehaviour.Enabled;
        }

        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                // The model is written only when SetProperty reports a change.
                if (SetProperty(ref m_enabled, value, () => Enabled))
                    InterruptBehaviour.Enabled = value;
            }
        }

        public string DisplayName
        {
            get;
            private set;
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                SetProperty(ref m_isSelected, value, () => IsSelected);
            }
        }

        public ICommand ExcludeCommand
        {
            get;
            private set;
        }

        #endregion

        #region Functions

        private void ExecuteExcludeCommand(object param)
        {
            // Colleagues registered for this key receive this instance as the payload.
            m_mediator.NotifyColleagues<InterruptBehaviourViewModel>("ExcludeInterruptBehaviour", this);
        }

        #endregion

        #region Fields

        private IInterruptBehaviour m_interruptBehaviour;
        private IMediator m_mediator;
        private bool m_enabled;
        private bool m_isSelected;

        #endregion
    }
}

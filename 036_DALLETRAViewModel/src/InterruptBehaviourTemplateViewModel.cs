using System;
using System.Windows.Input;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.InterruptBehaviours;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Describes one user-facing interrupt behaviour type that the breakpoint editor can include.
    /// </summary>
    public sealed class InterruptBehaviourTemplateViewModel
    {
        private IMediator m_mediator;

        public InterruptBehaviourTemplateViewModel(IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            m_mediator = mediator;
            IncludeCommand = new RelayCommand(ExecuteIncludeCommand);
        }

        public Type Type
        {
            get;
            set;
        }

        public InterruptBehaviourAttribute Attribute
        {
            get;
            set;
        }

        /// <summary>
        /// Falls back from the attribute's DisplayName to a friendly type name, as the breakpoint
        /// editor does for included behaviours.
        /// </summary>
        public string TemplateName
        {
            get
            {
                InterruptBehaviourAttribute attribute = Attribute;
                if (attribute != null && !string.IsNullOrEmpty(attribute.DisplayName))
                {
                    return attribute.DisplayName;
                }
                return Type == null ? string.Empty : Type.GetUserFriendlyName(false);
            }
        }

        public string Description
        {
            get
            {
                return Attribute != null ? Attribute.Description : string.Empty;
            }
        }

        public ICommand IncludeCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Inclusion is left to whoever handles "IncludeInterruptBehaviour"; this template is the
        /// payload.
        /// </summary>
        private void ExecuteIncludeCommand(object param)
        {
            m_mediator.NotifyColleagues<InterruptBehaviourTemplateViewModel>("IncludeInterruptBehaviour", this);
        }
    }
}

/*
 * View model for a password dialog that exposes the entered password as a SecureString through the
 * IPassword contract. The constructor hands the view status to the cursor service to monitor. Once
 * the view loads, focus is requested for "Password", and setting Password goes through SetProperty
 * so bindings see the change.
 */
using System.ComponentModel.Composition;
using System.Security;
using Cinch;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.PasswordGetterViewModel")]
    internal sealed class PasswordGetterViewModel : DialogViewModelBase, IPassword
    {
        private SecureString m_password;

        [ImportingConstructor]
        public PasswordGetterViewModel(IViewAwareStatus status, IMediator mediator, IDialogueCursorService service)
            : base(status, mediator)
        {
            ArgumentValidator.CheckForNullReference(service, "service");
            // Uses the same view status that the base dialog class receives.
            service.Monitor(status);
        }

        protected override void ViewLoaded()
        {
            base.ViewLoaded();
            // Requested only after the base ViewLoaded has run, so the view exists when focus is
            // requested.
            OnFocusRequested("Password");
        }

        public SecureString Password
        {
            get
            {
                return m_password;
            }
            set
            {
                SetProperty(ref m_password, value, () => Password);
            }
        }
    }
}

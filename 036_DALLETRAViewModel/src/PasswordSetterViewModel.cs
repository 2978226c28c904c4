using System.ComponentModel.Composition;
using Cinch;
using System.Security;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// The view model for the password setter dialog
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.PasswordSetterViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]    
    internal sealed class PasswordSetterViewModel : DialogViewModelBase, DALLETRA.ViewModel.Services.Contracts.IPasswordInfo
    {
        #region Constructor

        /// <summary>
        /// Initialises a new instance of the <see cref="PasswordSetterViewModel"/> class.
        /// </summary>
        /// <param name="status">The status param is used to group together
        /// the windowresult of any dlg.  It enables us to fire the CloseDialogCommand 
        /// without having to know the instance of the dlg</param>
        [ImportingConstructor]
        public PasswordSetterViewModel(IViewAwareStatus status, IMediator mediator) : base(status, mediator)
        {
        }
        #endregion

        #region Data
        /// <summary>
        /// Every property setter goes through SetProperty with a lambda naming the property, so
        /// bound views get change notice. This class never disposes the SecureString values it
        /// holds.
        /// </summary>
        private bool m_oldPasswordRequired;
        private SecureString m_oldPassword;
        private SecureString m_newPassword;
        private SecureString m_confirmPassword;
        #endregion

        #region Methods
        /// <summary>
        /// Method called after the first visual presentation of the view
        /// </summary>
        protected override void ViewLoaded()
        {
            // The base call runs first, so any base setup is done before focus is requested.
            base.ViewLoaded();
            
            // Focus goes to the first box the user must fill. OldPasswordRequired has to be set
            // before the view loads, or the focus lands on NewPassword.
            if(OldPasswordRequired)
            {
                OnFocusRequested("OldPassword");
            }
            else
            {
                OnFocusRequested("NewPassword");
            }
        }

        #endregion
    
        #region IPasswordInfo Members

        /// <summary>
        /// Gets or sets whether the old password of the project needs to be provided
        /// </summary>
        public bool OldPasswordRequired
        {
            get { return m_oldPasswordRequired; }
            set
            {
                SetProperty<bool>(ref m_oldPasswordRequired, value, () => OldPasswordRequired);
            }
        }

        /// <summary>
        /// Gets or sets the old password of the project
        /// </summary>
        public SecureString OldPassword
        {
            get { return m_oldPassword; }
            set
            {
                SetProperty<SecureString>(ref m_oldPassword, value, () => OldPassword);
            }
        }

        /// <summary>
        /// Gets or sets the new password of the project. This may be empty in which case we
        /// will convert to a PlainTextCryptor if attempting to save.
        /// </summary>
        public SecureString NewPassword
        {
            get { return m_newPassword; }
            set
            {
                // The setter takes null or an empty value like any other. Nothing here checks that
                // it matches ConfirmPassword; that is left to whoever reads this IPasswordInfo.
                SetProperty<SecureString>(ref m_newPassword, value, () => NewPassword);
            }
        }

        /// <summary>
        /// Gets or sets the confirmation of the new password of the project.
        /// </summary>
        public SecureString ConfirmPassword
        {
            get { return m_confirmPassword; }
            set
            {
                SetProperty<SecureString>(ref m_confirmPassword, value, () => ConfirmPassword);
            }
        }
        #endregion
    }
}

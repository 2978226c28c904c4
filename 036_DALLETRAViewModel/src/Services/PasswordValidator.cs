/*
 * Runs the set-password dialog in a loop. It asks the password setter for new, confirmation and
 * old passwords until the user returns nothing or the coordinator accepts the change. A mismatched
 * confirmation or a rejected old password each raises an information message box through the
 * mediator, and the dialog is shown again. On success it broadcasts PasswordSet with the
 * coordinator and asks the application's property grid to refresh.
 */
using System;
using System.ComponentModel.Composition;
using System.Security;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Resources;
using DALLETRA.Security;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.Both, typeof(IPasswordValidator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class PasswordValidator : IPasswordValidator
    {
        private IPasswordSetter m_setter;
        private IMediator m_mediator;

        [ImportingConstructor]
        public PasswordValidator(IPasswordSetter setter, IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(setter, "setter");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            m_setter = setter;
            m_mediator = mediator;
        }

        public void SetPassword(IPasswordCoordinator pc, String caption)
        {
            while (true)
            {
                // The coordinator's PasswordSet flag is passed to the setter together with the
                // caption. A null return ends the method with nothing changed.
                IPasswordInfo passwordInfo = m_setter.SetPassword(caption, pc.PasswordSet);

                if (passwordInfo == null)
                {
                    return;
                }

                if (PasswordsDoNotMatch(passwordInfo.NewPassword, passwordInfo.ConfirmPassword))
                {
                    this.IssueNonMatchingPasswordConfirmationMessage();
                }
                else
                {
                    // The new and old passwords go to the coordinator together, and a false result
                    // is reported as an incorrect old password.
                    Boolean result = pc.SetPassword(passwordInfo.NewPassword, passwordInfo.OldPassword);

                    if (result == true)
                    {
                        // The notifications are sent only after the coordinator has accepted the
                        // password, and the loop then ends.
                        m_mediator.NotifyColleagues<IPasswordCoordinator>("PasswordSet", pc);
                        m_mediator.NotifyColleagues<Object>("RefreshPropertyGrid", WorkspaceOwners.Application);
                        break;
                    }
                    else
                    {
                        this.IssueOldPasswordIncorrectMessage();
                    }
                }
            }
        }

        private void IssueNonMatchingPasswordConfirmationMessage()
        {
            MessageBoxMediatorMessage message = new MessageBoxMediatorMessage
            (
                TextResources.MessageBox_Caption_Password, TextResources.MessageBox_Text_NonMatchingPasswordConfirmation
            );

            m_mediator.NotifyColleagues<IMessageBoxMediatorMessage>("MessageBox_Info_Ok", message);
        }

        private void IssueOldPasswordIncorrectMessage()
        {
            MessageBoxMediatorMessage message = new MessageBoxMediatorMessage
            (
                TextResources.MessageBox_Caption_Password, TextResources.MessageBox_Text_OldPasswordIncorrect
            );

            m_mediator.NotifyColleagues<IMessageBoxMediatorMessage>("MessageBox_Info_Ok", message);
        }

        private static Boolean PasswordsDoNotMatch(SecureString password1, SecureString password2)
        {
            // Both secure strings are turned into plain strings only inside these using blocks, so
            // both marshalers are disposed as soon as the comparison is made.
            using (SecureStringToStringMarshaler s1 = new SecureStringToStringMarshaler(password1))
            using (SecureStringToStringMarshaler s2 = new SecureStringToStringMarshaler(password2))
            {
                return (s1.String != s2.String);
            }
        }
    }
}

/*
 * Answers password requests by prompting the user through an IPasswordGetter. It also registers
 * itself as the password provider of whichever project the SetCurrentProject mediator message
 * names. When AutoDecline is set, every request is declined without a prompt. The mediator handler
 * registered in the constructor is removed when the provider is discarded.
 */
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Reference;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Common;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.Both, typeof(IPasswordProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class PasswordProvider : Discardable, IPasswordProvider
    {
        private IMediator m_mediator;
        private IPasswordGetter m_getter;
        private IProject m_project;

        [ImportingConstructor]
        public PasswordProvider(IMediator mediator, IPasswordGetter getter)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(getter, "getter");
            m_mediator = mediator;
            m_getter = getter;
            mediator.RegisterHandler<SetCurrentProjectInfo>("SetCurrentProject", SetCurrentProject);
        }

        /// <summary>
        /// A repeat message for the same project, including null twice, is ignored. Otherwise the
        /// old project's provider is set to null before the new project receives this instance, so
        /// only the current project refers to this provider.
        /// </summary>
        private void SetCurrentProject(SetCurrentProjectInfo info)
        {
            IProject project = SetCurrentProjectInfo.GetProject(info);
            if (m_project == project)
            {
                return;
            }

            if (m_project != null)
            {
                m_project.SetPasswordProvider(null);
            }

            m_project = project;
            if (project != null)
            {
                project.SetPasswordProvider(this);
            }
        }

        public System.Security.SecureString GetPassword(IPasswordRequester requester, out bool declined)
        {
            if (AutoDecline)
            {
                declined = true;
                return null;
            }

            // The prompt title embeds the requester's name. A null result from the getter is
            // reported as declined.
            var password = m_getter.GetPassword(string.Format(TextResources.Title_GetProjectPassword, requester.RequesterName));
            declined = password == null;
            return password;
        }

        public bool AutoDecline { get; set; }

        protected override void OnDiscarding()
        {
            m_mediator.UnregisterHandler<SetCurrentProjectInfo>("SetCurrentProject", SetCurrentProject);
        }
    }
}

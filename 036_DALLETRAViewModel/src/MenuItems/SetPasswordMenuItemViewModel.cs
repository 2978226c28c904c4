/*
 * Menu item that hands the current project to an injected IPasswordValidator's SetPassword,
 * together with a title built from the project's name. A ProjectExistsArbiterDecorator built from
 * the mediator and the message cache serves as the arbiter. ExecuteCommand takes the project from
 * that decorator and does nothing when it is null. Unlike the other items here, it is composed as
 * one shared instance.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using System.ComponentModel.Composition;
    using DALLETRA.Resources;
    using DALLETRA.Common;

    [ExportViewModel("DALLETRA.ViewModel.SetPasswordMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SetPasswordMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        /// <summary>
        /// The constructor rejects null, so ExecuteCommand can call the validator without checking
        /// it first.
        /// </summary>
        private IPasswordValidator m_validator;

        [ImportingConstructor]
        public SetPasswordMenuItemViewModel(IPasswordValidator validator, IMediator mediator, IMostRecentMessageCache cache) : base(mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(validator, "validator");
            m_validator = validator;
            Header = TextResources.MenuItem_SetPassword_Name;
        }

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new ProjectExistsArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // The cast requires CanExecuteCommandArbiter to be a ProjectExistsArbiterDecorator, as
            // GetArbiter returns; any other type throws InvalidCastException.
            IProject project = ((ProjectExistsArbiterDecorator)CanExecuteCommandArbiter).Project;

            if (project != null)
            {
                string title = string.Format(TextResources.Title_SetPasswordFor, project.Name);
                m_validator.SetPassword(project, title);
            }
        }
    }
}

/*
 * Menu item that sets the password on the one selected password coordinator, exported as a single
 * shared instance. Its arbiter decorator decides whether the command is available and exposes that
 * coordinator. ExecuteCommand reads the coordinator from the decorator and asks the validator to
 * set the password, under a title that names the component when a name can be found.
 */
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.SetSelectedPasswordMenuItemViewModel"), PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SetSelectedPasswordMenuItemViewModel
        : MessageCacheMenuItemViewModel
    {
        #region Construction

        [ImportingConstructor]
        public
        SetSelectedPasswordMenuItemViewModel(
            IPasswordValidator validator,
            IMediator mediator,
            IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            // The validator is checked for null before it is stored, because ExecuteCommand uses
            // it without a further check.
            ArgumentValidator.CheckForNullReference(validator, "validator");

            m_validator = validator;
            this.Header = TextResources.MenuItem_SetSelectedPassword_Name;
        }

        #endregion

        protected override OperationExecutionArbiter
        GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // ExecuteCommand casts CanExecuteCommandArbiter back to this decorator type with as,
            // so this override and that cast have to stay in step.
            return new SoleSelectedPasswordCoordinatorArbiterDecorator(
                                    baseArbiter, Mediator, Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            IPasswordCoordinator coordinator =
                (CanExecuteCommandArbiter as SoleSelectedPasswordCoordinatorArbiterDecorator).SoleSelectedPasswordCoordinator;

            // With no single selected coordinator, the command does nothing.
            if (coordinator != null)
            {
                string name = GetName(coordinator);

                // The generic title is used when no name is available, otherwise the name is
                // formatted into the title resource.
                string title =
                    (name == null)
                        ? TextResources.Title_SetPassword
                        : string.Format(TextResources.Title_SetPasswordFor, name);

                m_validator.SetPassword(coordinator, title);
            }
        }

        /// <summary>
        /// A name is found only when the coordinator is also an IHierarchicalComponent; any other
        /// coordinator yields null.
        /// </summary>
        private static string GetName(IPasswordCoordinator pc)
        {
            IHierarchicalComponent component = pc as IHierarchicalComponent;

            if (component != null)
            {
                return component.GetHierarchicalName().ToString();
            }

            return null;
        }

        #region Model

        private IPasswordValidator m_validator;
        #endregion
    }
}

using DALLETRA.Common;

using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.OperationExecutionArbiters;

using MEFedMVVM.ViewModelLocator;
using System.ComponentModel.Composition;

using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Represents a menu item view model for changing the project type of the associated transform project.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportViewModel("DALLETRA.ViewModel.ChangeProjectTypeMenuItemViewModel")]
    internal sealed class ChangeProjectTypeMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region Private variables
        /// <summary>
        /// Used only to build the unlocked-project arbiter in GetArbiter.
        /// </summary>
        private IPasswordPromptNegationManager m_manager;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the ChangeProjectTypeMenuItemViewModel class.
        /// </summary>
        /// <param name="mediator">The mediator for the view model.</param>
        /// <param name="cache">The most recent message cache for tracking launched operation messages.</param>
        /// <param name="changer">The changer for changing the project type.</param>
        [ImportingConstructor]
        public ChangeProjectTypeMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache,
            IProjectTypeChanger changer, IPasswordPromptNegationManager manager)
            : base(mediator, cache)
        {
            // Changer is checked here because ExecuteCommand calls it without a check. The manager
            // has no such check.
            ArgumentValidator.CheckForNullReference(changer, "changer");
            Changer = changer;
            m_manager = manager;
            Header = DALLETRA.Resources.TextResources.MenuItem_ChangeProjectType_Name;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the project type changer.
        /// </summary>
        public IProjectTypeChanger Changer { get; private set; }
        #endregion

        #region Protected methods
        /// <summary>
        /// Determines if the command is enabled by checking if the current project is *not* running.
        /// </summary>
        /// <param name="baseArbiter">The base operation command arbiter to decorate.</param>
        /// <returns>A ProjectIsNotRunningArbiterDecorator instance.</returns>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            IMediator mediator = Mediator;
            IMostRecentMessageCache cache = Cache;
            // Decorators nest from the inside out: base, then the not-running check, then the
            // unlocked check. Execution needs the project to be both stopped and unlocked. Both
            // decorators share the same mediator and cache.
            return new UnlockedProjectArbiterDecorator(
                new ProjectIsNotRunningArbiterDecorator(baseArbiter, mediator, cache), mediator, cache, m_manager);
        }

        /// <summary>
        /// Executes the menu item command with the specified parameter.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The parameter is ignored; all work is done by the changer.
            Changer.ChangeCurrentProjectType();
        }
        #endregion
    }
}

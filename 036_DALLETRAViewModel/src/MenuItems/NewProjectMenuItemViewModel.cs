using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Represents the main menu item used to initiate the creation
    /// of a new project.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.NewProjectMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class NewProjectMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        private IProjectCreator m_creator;

        //===============================================================================================
        // Constructors
        //===============================================================================================

        /// <summary>
        /// Initializes a new instance of the <see cref="NewProjectMenuItemViewModel"/> class.
        /// </summary>
        /// <param name="mediator">The mediator through which to communicate.</param>
        /// <param name="cache">
        /// A service that provides the last message received for each key in the message broker.
        /// </param>
        /// <param name="creator">A service that provides the project creation behaviour.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if any parameter is <c>null</c>.
        /// </exception>
        [ImportingConstructor]
        public NewProjectMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache, IProjectCreator creator)
            : base(mediator, cache)
        {
            // Verify parameters
            ArgumentValidator.CheckForNullReference(cache, "cache");
            // The mediator is not checked here; the base constructor receives it, so only the
            // arguments this class uses itself are checked.
            ArgumentValidator.CheckForNullReference(creator, "creator");

            // Set fields
            m_creator = creator;

            // Customise
            Header = TextResources.MenuItem_NewProject_Name;
            // Ctrl+N is the shortcut shown on the menu item; the modifier and key together form
            // the gesture.
            InputGestureModifierKeys = ModifierKeys.Control;
            InputGestureKey = Key.N;
        }

        //===============================================================================================
        // Methods
        //===============================================================================================

        /// <summary>
        /// Gets the operation execution arbiter to use when checking for whether the menu
        /// items can be executed.
        /// </summary>
        /// <param name="baseArbiter">The arbiter providing the base logic.</param>
        /// <returns>The operation execution arbiter.</returns>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // Invert makes the item enabled only while no project is running, so a new project
            // cannot be started over a running one.
            return new ProjectIsRunningArbiterDecorator(baseArbiter, Mediator, Cache)
            {
                Invert = true
            };
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // Creation is delegated entirely to the shared creator, so this item behaves the same
            // as the start page's create command.
            m_creator.CreateProject();
        }
    }
}

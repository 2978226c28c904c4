/*
 * Opens a project when the menu command runs, then broadcasts "UpdateActiveTool" through the
 * mediator with a null payload. One instance is shared by all importers. The constructor sets the
 * header text and a Ctrl+O gesture. Whether the command is enabled comes from GetArbiter, which
 * wraps the base arbiter in a ProjectIsRunningArbiterDecorator with Invert set.
 */
using System.ComponentModel.Composition;
using System.Windows;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;
using System.Windows.Input;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.OpenProjectMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class OpenProjectMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        /// <summary>
        /// Set once in the constructor and used on every execution.
        /// </summary>
        private IProjectOpener m_projectOpener;

        [ImportingConstructor]
        public OpenProjectMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache, IProjectOpener projectOpener)
            : base(mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(cache, "cache");
            ArgumentValidator.CheckForNullReference(projectOpener, "projectOpener");

            m_projectOpener = projectOpener;

            this.Header = TextResources.MenuItem_OpenProject_Name;
			this.InputGestureModifierKeys = ModifierKeys.Control;
			this.InputGestureKey = Key.O;
        }

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
			// Invert is set on this decorator, so its running-project check is flipped for this
			// item.
			return new ProjectIsRunningArbiterDecorator(baseArbiter, this.Mediator, Cache) { Invert = true };
        }

        protected override void ExecuteCommand(object parameter)
        {
            m_projectOpener.OpenProject();
            // Sent only after OpenProject returns, so listeners react once the opener has
            // finished.
            this.Mediator.NotifyColleagues("UpdateActiveTool", null);
        }
    }
}

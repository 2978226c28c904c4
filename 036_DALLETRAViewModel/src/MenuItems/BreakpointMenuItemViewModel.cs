using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Represents a base view model for all menu items, using breakpoints to determine viability.
    /// </summary>
    internal abstract class BreakpointMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the BreakpointMenuItemViewModel class.
        /// </summary>
        /// <param name="mediator">The mediator for the view model.</param>
        /// <param name="cache">The most recent message cache for tracking launched operation messages.</param>
        /// <param name="editor">An editor for editing breakpoints.</param>
        protected BreakpointMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache,
            IBreakpointEditor editor)
            : base(mediator, cache)
        {
            // Null is rejected here, so ExecuteCommand can hand Editor to PerformEditorAction
            // without a check.
            ArgumentValidator.CheckForNullReference(editor, "editor");
            Editor = editor;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Subclasses decide enablement from the current selection. This runs only after the base
        /// arbiter check passes.
        /// </summary>
        protected abstract bool CanExecute(IInterruptible[] interruptibles, IInterruptBehaviour[] interruptBehaviours);

        /// <summary>
        /// Receives the Editor property and the selection as read at execution time.
        /// </summary>
        protected abstract void PerformEditorAction(IBreakpointEditor m_editor, IInterruptible[] interruptibles);

        /// <summary>
        /// Gets an operation command arbiter which requires a service which accepts payloads
        /// containing IInterruptible instances.
        /// </summary>
        /// <param name="baseArbiter">The base operation command arbiter to decorate.</param>
        /// <returns>An ActiveInterruptibleServiceArbiterDecorator instance.</returns>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // InterruptibleServiceCommandArbiter casts the arbiter back to this type. A different
            // decorator here makes that property null and breaks both CanExecuteCommand and
            // ExecuteCommand.
            return new ActiveInterruptibleServiceArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        /// <summary>
        /// Gets the interruptable service command arbiter.
        /// </summary>
        protected ActiveInterruptibleServiceArbiterDecorator InterruptibleServiceCommandArbiter
        {
            get
            {
                return CanExecuteCommandArbiter as ActiveInterruptibleServiceArbiterDecorator;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the interruptible service commmand executed with the specified parameter.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected override bool CanExecuteCommand(object parameter)
        {
            var arbiter = InterruptibleServiceCommandArbiter;
            // The && short-circuits, so the selection is only read and passed to CanExecute once
            // the base arbiter allows execution.
            bool result = base.CanExecuteCommand(parameter) &&
                CanExecute(arbiter.GetSelectedinterruptibles(), arbiter.GetSelectedInterruptBehaviours());
            return result;
        }
        #endregion

        /// <summary>
        /// Gets a value indicating the breakpoint editor to use for editing breakpoints.
        /// </summary>
        protected IBreakpointEditor Editor { get; private set; }

        /// <summary>
        /// Executes the menu item command with the specified parameter.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The selection is read again here instead of reusing the one seen by
            // CanExecuteCommand, so it reflects the state when the command actually runs.
            var interruptibles = InterruptibleServiceCommandArbiter.GetSelectedinterruptibles();
            PerformEditorAction(Editor, interruptibles);
        }
    }
}

using System.Linq;
using System.ComponentModel.Composition;

using DALLETRA.MvvmCore.Contracts;

using DALLETRA.ViewModel.Services.Contracts;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Represents a menu item command for removing breakpoints.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.RemoveBreakpointMenuItemViewModel")]
    internal sealed class RemoveBreakpointMenuItemViewModel : BreakpointMenuItemViewModel
    {
        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the RemoveBreakpointMenuItemViewModel class.
        /// </summary>
        /// <param name="mediator">The mediator for the view model.</param>
        /// <param name="cache">The most recent message cache for tracking launched operation messages.</param>
        /// <param name="editor">An editor for editing breakpoints.</param>
        [ImportingConstructor]
        public RemoveBreakpointMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache,
            IBreakpointEditor editor)
            : base(mediator, cache, editor)
        {
            Header = DALLETRA.Resources.TextResources.MenuItem_RemoveBreakpoint_Name;
        }
        #endregion
        protected override bool CanExecute(IInterruptible[] interruptibles, IInterruptBehaviour[] interruptBehaviours)
        {
            // Enabled when at least one selected behaviour is non-null. An empty selection
            // disables the command.
            return interruptBehaviours.Any(b => b != null);
        }

        protected override void PerformEditorAction(IBreakpointEditor editor, IInterruptible[] interruptibles)
        {
            // Interruptibles with no interrupt behaviour have no breakpoint and are skipped. The
            // filter runs lazily as the loop enumerates.
            var withBreakpoints = interruptibles.Where(i => i.InterruptBehaviour != null);
            foreach (var interruptible in withBreakpoints)
            {
                editor.RemoveBreakpoint(interruptible);
            }
        }
    }
}

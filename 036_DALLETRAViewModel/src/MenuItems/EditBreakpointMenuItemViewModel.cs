using System.ComponentModel.Composition;

using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Represents a menu item command for editing the breakpoint of one interruptible.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.EditBreakpointMenuItemViewModel")]
    internal sealed class EditBreakpointMenuItemViewModel : BreakpointMenuItemViewModel
    {
        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the EditBreakpointMenuItemViewModel class.
        /// </summary>
        /// <param name="mediator">The mediator for the view model.</param>
        /// <param name="cache">The most recent message cache for tracking launched operation messages.</param>
        /// <param name="editor">An editor for editing breakpoints.</param>
        [ImportingConstructor]
        public EditBreakpointMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache,
            IBreakpointEditor editor)
            : base(mediator, cache, editor)
        {
            Header = TextResources.MenuItem_EditBreakpoint_Name;
        }
        #endregion

        protected override bool CanExecute(IInterruptible[] interruptibles, IInterruptBehaviour[] interruptBehaviours)
        {
            // The editor edits one breakpoint at a time.
            return interruptBehaviours.Length == 1 && interruptBehaviours[0] != null;
        }

        protected override void PerformEditorAction(IBreakpointEditor editor, IInterruptible[] interruptibles)
        {
            editor.EditBreakpoint(interruptibles[0]);
        }
    }
}

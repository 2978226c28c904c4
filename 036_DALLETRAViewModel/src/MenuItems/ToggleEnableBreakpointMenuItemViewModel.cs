/*
 * A context menu item that switches the selected breakpoints between enabled and disabled. Each
 * availability check recomputes the target state from the current selection and sets the header to
 * match. The action then applies that stored state to every breakpoint that differs.
 */
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.ToggleEnableBreakpointMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ToggleEnableBreakpointMenuItemViewModel : BreakpointMenuItemViewModel
    {
        [ImportingConstructor]
        public ToggleEnableBreakpointMenuItemViewModel(
            MvvmCore.Contracts.IMediator mediator,             
            IMostRecentMessageCache cache, IBreakpointEditor editor)
            : base(mediator, cache, editor) { }

        private bool m_enabled;
        protected override bool CanExecuteCommand(object parameter)
        {
            // The header and m_enabled are refreshed here, before the base check.
            // PerformEditorAction relies on m_enabled, so it uses the state computed on the most
            // recent availability check.
            UpdateHeader();
            return base.CanExecuteCommand(parameter);
        }
        protected override bool CanExecute(IInterruptible[] interruptibles, IInterruptBehaviour[] interruptBehaviours)
        {
            // The item is available when at least one selected item has a breakpoint behaviour.
            // Items without one are null and are ignored.
            return interruptBehaviours.Any(b => b != null);
        }
        protected override void PerformEditorAction(IBreakpointEditor editor, IInterruptible[] interruptibles)
        {
            foreach (var interruptible in interruptibles)
            {
                var b = interruptible.InterruptBehaviour;
                // Null behaviours and those already in the target state are skipped. As a result,
                // BreakpointBehaviourChanged is sent only for breakpoints that actually changed.
                if (b != null && b.Enabled != m_enabled)
                {
                    b.Enabled = m_enabled;
                    Mediator.NotifyColleagues("BreakpointBehaviourChanged", interruptible);
                }
            }
        }
        private void UpdateHeader()
        {
            var arbiter = InterruptibleServiceCommandArbiter;
            var behaviours = arbiter.GetSelectedInterruptBehaviours().Where(b => b != null).ToArray();  
            var count = behaviours.Count(b => b.Enabled);

            // Using 2.0 avoids integer division. With 3 behaviours and 1 enabled, 1 < 1.5 is true,
            // so the item enables them all. With 4 behaviours and 2 enabled, 2 < 2.0 is false, so
            // it disables them. With none, 0 < 0 is false.
            m_enabled = count < behaviours.Length / 2.0;
            Header = m_enabled ? TextResources.MenuItem_EnableBreakpoint_Name : TextResources.MenuItem_DisableBreakpoint_Name;
        }
    }
}

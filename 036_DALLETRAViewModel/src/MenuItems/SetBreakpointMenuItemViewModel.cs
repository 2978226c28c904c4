using System.ComponentModel.Composition;
using System.Linq;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;


namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Defines the View Model for a set breakpoint menu item.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.SetBreakpointMenuItemViewModel")]
    internal sealed class SetBreakpointMenuItemViewModel : BreakpointMenuItemViewModel
    {
        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="SetBreakpointMenuItemViewModel" /> class.
        /// </summary>
        /// <param name="mediator">The mediator.</param>
        /// <param name="cache">The cache of most recent messages.</param>
        /// <param name="editor">The breakpoint editor.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="mediator" /> <paramref name="cache" />
        /// or <paramref name="editor" /> is <see langword="null" />.</exception>
        [ImportingConstructor]
        public SetBreakpointMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache, IBreakpointEditor editor)
            : base(mediator, cache, editor)
        {
            this.Header = TextResources.MenuItem_SetBreakpoint_Name;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Determines whether the specified interruptibles can be executed.
        /// </summary>
        /// <param name="interruptibles">The interruptibles.</param>
        /// <param name="interruptBehaviours">The interrupt behaviours.</param>
        /// <returns><see langword="true" /> if the specified interruptibles can be executed; otherwise <see langword="false" />.</returns>
        protected override bool CanExecute(IInterruptible[] interruptibles, IInterruptBehaviour[] interruptBehaviours)
        {
            // The item is enabled when at least one target has no interrupt behaviour. An empty
            // array gives false.
            return interruptBehaviours.Any(b => b == null);
        }

        /// <summary>
        /// Performs the editor action.
        /// </summary>
        /// <param name="editor">The breakpoint editor.</param>
        /// <param name="interruptibles">The interruptibles.</param>
        protected override void PerformEditorAction(IBreakpointEditor editor, IInterruptible[] interruptibles)
        {
            // Targets that already have an interrupt behaviour are skipped, so none receives a
            // second breakpoint.
            foreach (IInterruptible interruptible in interruptibles.Where(i => i.InterruptBehaviour == null))
            {
                editor.AddBreakpoint(interruptible);
            }
        }

        #endregion
    }
}

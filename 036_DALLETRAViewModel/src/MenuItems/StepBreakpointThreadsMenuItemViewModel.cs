/*
 * Menu item that steps every component interruptible reported by its arbiter, making one
 * IRuntimeManager.Step call for each. GetArbiter wraps the base arbiter in a
 * ThreadBlockingInterruptibleArbiterDecorator built with the paused thread monitor. ExecuteCommand
 * then reads the interruptibles back from that decorator. Unlike the other menu items, this one
 * has a Shared creation policy, so MEF gives one instance to all importers.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    #region Namespaces
    using System.ComponentModel.Composition;
    using System.Linq;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Services.Contracts;
    #endregion


    /// <remarks>
    /// Supports <see cref="IRuntimeManager.Step(IHierarchicalComponent)"/> for
    /// all paused threads.
    /// </remarks>
    [ExportViewModel("DALLETRA.ViewModel.StepBreakpointThreadsMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class StepBreakpointThreadsMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region Fields
        /// <summary>
        /// Used only to build the arbiter decorator in GetArbiter.
        /// </summary>
        IPausedThreadMonitor m_monitor;
        IRuntimeManager m_manager;
        #endregion


        #region Constructors
        [ImportingConstructor]
        public StepBreakpointThreadsMenuItemViewModel(
            IMediator mediator,
            IMostRecentMessageCache cache,
            IPausedThreadMonitor monitor,
            IRuntimeManager manager)
            : base(mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(manager, "manager");

            m_monitor = monitor;
            m_manager = manager;
            Header = TextResources.MenuItem_StepBreakpointThreads_Name;
        }
        #endregion


        #region Base class overrides
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new ThreadBlockingInterruptibleArbiterDecorator(baseArbiter, Mediator, Cache, m_monitor);
        }

        protected override void ExecuteCommand(object parameter)
        {
            var arbiter = CanExecuteCommandArbiter as ThreadBlockingInterruptibleArbiterDecorator;
            // Cast is deferred, so each item is converted as the loop reaches it and throws
            // InvalidCastException if it is not an IHierarchicalComponent. Steps happen in the
            // order the arbiter returns the items.
            var componentInterruptibles = arbiter.GetHierarchicalComponentInterruptibles().Cast<IHierarchicalComponent>();
            foreach (var componentInterruptible in componentInterruptibles)
            {
                m_manager.Step(componentInterruptible);
            }
        }
        #endregion
    }
}

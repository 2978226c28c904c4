using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Unlike the other menu items this one is Shared, so every importer uses the same instance and
    /// arbiter.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.ResumeBreakpointThreadsMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ResumeBreakpointThreadsMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        // Note: This isn't used to activate the MenuItem (via CanExecute()); instead, it just aids
        //       us in resuming.  This latter point is a little odd because activation uses exactly
        //       the same mechanism.
        private readonly IPausedThreadMonitor m_monitor;
        private readonly IRuntimeManager m_manager;

        [ImportingConstructor]
        public ResumeBreakpointThreadsMenuItemViewModel(
            IMediator mediator,
            IMostRecentMessageCache cache,
            IPausedThreadMonitor monitor,
            IRuntimeManager manager) : base(mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(manager, "manager");
            m_monitor = monitor;
            m_manager = manager;
            Header = TextResources.MenuItem_ResumeBreakpointThreads_Name;
        }

        protected override OperationExecutionArbiter GetArbiter(
            OperationExecutionArbiter baseArbiter)
        {
            // ExecuteCommand casts the arbiter back to this exact type, so the two must keep
            // returning and expecting the same decorator.
            return new ThreadBlockingInterruptibleArbiterDecorator(
                baseArbiter,
                this.Mediator,
                this.Cache,
                m_monitor);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // Not accessing the monitor directly in order to avoid exposing the return type
            // IEnumerable<IBreakable> to the outside.  Since this is an aggregate decorator, it
            // does not expose its muzzed decorator, so we are stuck doing the hack below.
            var filter = this.CanExecuteCommandArbiter as ThreadBlockingInterruptibleArbiterDecorator;
            // If the arbiter is some other type, the as-cast yields null and this loop throws;
            // Cast throws for any element that is not an IHierarchicalComponent.
            foreach (var el in filter.GetHierarchicalComponentInterruptibles().Cast<IHierarchicalComponent>())
            {
                // One Resume call per component; an empty set resumes nothing.
                m_manager.Resume(el);
            }
        }
    }
}

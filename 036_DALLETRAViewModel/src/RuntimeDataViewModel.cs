/*
 * Shows runtime data for interrupted threads as a flat list bound through ThreadDataItems. Blocked
 * and released thread messages from the mediator go first to a
 * ThreadBlockingRaceConditionMitigator. Its ThreadBlocked, ThreadReblocked and ThreadReleased
 * events add, update or remove one node per interruptible and thread pair under a root node.
 * Whenever that tree changes, the bound list is rebuilt from the root's visible descendants. When
 * the ProjectRunning message reports false, the mitigator is reset and every node is discarded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;
using System.Windows.Data;
using System.ComponentModel;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.ViewModel.Reference;
using DALLETRA.Events;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel
{
    [ExportViewModel("DALLETRA.ViewModel.RuntimeDataViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class RuntimeDataViewModel : WorkspaceViewModelBase
    {
#region Members

        private IRuntimeManager m_manager;
        /// <summary>
        /// Backing list for ThreadDataItems. Refresh rebuilds it wholesale and Clear empties it; no
        /// other code edits it.
        /// </summary>
        private SynchronisedObservableCollection<RuntimeThreadDataViewModel> m_threadDataItems;
        private ThreadBlockingRaceConditionMitigator m_mitigator;
        /// <summary>
        /// Holds one RuntimeInterruptibleThreadDataViewModel child per interruptible and thread
        /// pair. The Cast calls in the handlers below depend on no other kind of child being added.
        /// Only its VisibleDescendants are copied into the flat list.
        /// </summary>
        private RuntimeThreadDataViewModel m_root;
        /// <summary>
        /// Guards Refresh against being re-entered while it rebuilds the list.
        /// </summary>
        private bool m_refreshing;

#endregion

        [ImportingConstructor]
        public RuntimeDataViewModel(IMediator mediator, IRuntimeManager manager) : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(manager, "manager");
            m_manager = manager;

            Title = TextResources.Title_RuntimeData;

            m_threadDataItems = new SynchronisedObservableCollection<RuntimeThreadDataViewModel>();
            ThreadDataItems = CreateView(m_threadDataItems);

            m_root = new RuntimeThreadDataViewModel() { IsExpanded = true };
            // Expanding or collapsing nodes anywhere under the root reaches Refresh through this
            // event.
            m_root.VisibleDescendantsChanged += Root_VisibleDescendantsChanged;

            m_mitigator = new ThreadBlockingRaceConditionMitigator();
            m_mitigator.ThreadBlocked += Mitigator_ThreadBlocked;
            m_mitigator.ThreadReblocked += Mitigator_ThreadReblocked;
            m_mitigator.ThreadReleased += Mitigator_ThreadReleased;
        }

#region Properties
        
        public ICollectionView ThreadDataItems { get; private set; }

        private ICollectionView CreateView(IEnumerable<RuntimeThreadDataViewModel> viewModels)
        {
            return CollectionViewSource.GetDefaultView(viewModels);
        }

#endregion

#region Methods

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            registrar.Add<object>("ShowRuntimeData", Show);
            registrar.Add<ThreadInterruptInfo>("ThreadBlocked", RegisterPausedThread);
            registrar.Add<ThreadInterruptInfo>("ThreadReleased", RegisterReleasedThread);
            registrar.Add<bool>("ProjectRunning", SetProjectIsRunning);
        }

        private void RegisterPausedThread(ThreadInterruptInfo info)
        {
            m_mitigator.RegisterBlock(info);
        }

        private void RegisterReleasedThread(ThreadInterruptInfo info)
        {
            m_mitigator.RegisterRelease(info);
        }

        /// <summary>
        /// A block is ignored unless the interruptible is also an IHierarchicalComponent and the
        /// manager returns data for that thread. The new node's callback re-reads the data for
        /// every thread node, not just this one.
        /// </summary>
        private void Mitigator_ThreadBlocked(object sender, Events.EventArgs<ThreadInterruptInfo> e)
        {
            var info = e.Data;
            var interruptible = info.Interruptible;
            var component = interruptible as IHierarchicalComponent;
            if (component != null)
            {
                var threadId = info.ThreadId;
                var data = m_manager.GetData(component, threadId);
                if (data != null)
                {
                    var vmForThread = new RuntimeInterruptibleThreadDataViewModel(m_manager, m_root, interruptible, threadId, data, () =>
                    {
                        ReacquireRuntimeData();
                    });
                    m_root.Children.Add(vmForThread);
                    Refresh();
                }
            }
        }

        private void Mitigator_ThreadReblocked(object sender, Events.EventArgs<ThreadInterruptInfo> e)
        {
            var info = e.Data;
            var children = m_root.Children;
            var threadId = info.ThreadId;
            // Matches on both interruptible and thread id. A reblock with no matching node does
            // nothing, for example one whose data was null when the block arrived.
            var vmForThread = children.Cast<RuntimeInterruptibleThreadDataViewModel>().FirstOrDefault(vm => vm.Interruptible == info.Interruptible && vm.ThreadId == threadId);
            if (vmForThread != null)
            {
                var component = vmForThread.Interruptible as IHierarchicalComponent;
                var data = m_manager.GetData(component, threadId);
                // Refresh is not called here, so any change in visibility reaches the list only
                // through the root's VisibleDescendantsChanged event.
                vmForThread.UpdateSelfAndChildren(data);
            }
        }

        private void Mitigator_ThreadReleased(object sender, Events.EventArgs<ThreadInterruptInfo> e)
        {
            var info = e.Data;
            var children = m_root.Children;
            // The node is detached from the root before being discarded. When nothing matches, the
            // list is left untouched and not refreshed.
            var vmForThread = children.Cast<RuntimeInterruptibleThreadDataViewModel>().FirstOrDefault(vm => vm.Interruptible == info.Interruptible && vm.ThreadId == info.ThreadId);
            if (vmForThread != null)
            {
                children.Remove(vmForThread);
                vmForThread.Discard();
                Refresh();
            }
        }

        private void Root_VisibleDescendantsChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Calls made while a rebuild is running return at once, for example from
        /// VisibleDescendantsChanged raised during enumeration. The finally block clears the flag
        /// even if enumeration throws.
        /// </summary>
        private void Refresh()
        {
            if (!m_refreshing)
            {
                try
                {
                    m_refreshing = true;
                    m_threadDataItems.Clear();
                    foreach (var childVm in m_root.VisibleDescendants.Cast<RuntimeThreadDataViewModel>())
                    {
                        m_threadDataItems.Add(childVm);
                    }
                }
                finally
                {
                    m_refreshing = false;
                }
            }
        }

        /// <summary>
        /// Updates every thread node from the manager and then rebuilds the list once at the end,
        /// rather than once per node.
        /// </summary>
        private void ReacquireRuntimeData()
        {
            foreach (var vm in m_root.Children.Cast<RuntimeInterruptibleThreadDataViewModel>())
            {
                var component = vm.Interruptible as IHierarchicalComponent;
                var data = m_manager.GetData(component, vm.ThreadId);
                vm.UpdateSelfAndChildren(data);
            }
            Refresh();
        }

        /// <summary>
        /// Only false has an effect. A true value leaves the current nodes in place.
        /// </summary>
        private void SetProjectIsRunning(bool isRunning)
        {
            if (!isRunning)
            {
                m_mitigator.Reset();
                Clear();
            }
        }

        /// <summary>
        /// Each child is discarded before the child collection is cleared. The flat list is emptied
        /// first so it never shows discarded nodes.
        /// </summary>
        private void Clear()
        {
            m_threadDataItems.Clear();
            var children = m_root.Children;
            foreach(var child in children)
            {
                child.Discard();
            }
            children.Clear();
        }

#endregion
    }
}

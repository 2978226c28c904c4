/*
 * Sets, edits and clears breakpoints on interruptible items as one shared service. Each change
 * updates the item's InterruptBehaviour and broadcasts a mediator message naming the change. It
 * then pushes the item's current behaviour to the runtime manager, which sets or clears the
 * interrupt for hierarchical components.
 */
using MEFedMVVM.ViewModelLocator;
using System;
using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.InterruptBehaviours;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.Both, typeof(IBreakpointEditor))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class BreakpointEditor : IBreakpointEditor
    {
        private IMediator m_mediator;
        private IRuntimeManager m_manager;
        private ICompositePauseBehaviourEditor m_editor;

        [ImportingConstructor]
        public BreakpointEditor(IMediator mediator, IRuntimeManager manager, ICompositePauseBehaviourEditor editor)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(manager, "manager");
            ArgumentValidator.CheckForNullReference(editor, "editor");
            m_mediator = mediator;
            m_manager = manager;
            m_editor = editor;
        }

        public void AddBreakpoint(IInterruptible interruptible)
        {
            // A new CompositePauseBehaviour replaces whatever behaviour the item had before.
            var behaviour = new CompositePauseBehaviour();
            interruptible.InterruptBehaviour = behaviour;
            NotifyAndUpdateRuntime("BreakpointSet", interruptible);
        }

        public void EditBreakpoint(IInterruptible interruptible)
        {
            var viewModel = new CompositePauseBehaviourViewModel(interruptible.InterruptBehaviour);

            // Listeners and the runtime hear of the edit only when the editor's Edit returns true;
            // otherwise nothing is sent.
            if (m_editor.Edit(viewModel))
            {
                NotifyAndUpdateRuntime("BreakpointBehaviourChanged", interruptible);
            }
        }

        public void RemoveBreakpoint(IInterruptible interruptible)
        {
            // A null behaviour is what UpdateRuntimeBreakpoint reads as the signal to clear the
            // runtime interrupt.
            interruptible.InterruptBehaviour = null;
            NotifyAndUpdateRuntime("BreakpointCleared", interruptible);
        }

        private void NotifyAndUpdateRuntime(String messageKey, IInterruptible interruptible)
        {
            // Listeners are notified before the runtime is updated. Items that are not an
            // IHierarchicalComponent reach UpdateRuntimeBreakpoint as null and are skipped.
            m_mediator.NotifyColleagues(messageKey, interruptible);
            UpdateRuntimeBreakpoint(interruptible as IHierarchicalComponent, interruptible.InterruptBehaviour);
        }

        public void UpdateRuntimeBreakpoint(IHierarchicalComponent component, IInterruptBehaviour behaviour)
        {
            if (component != null)
            {
                if (behaviour == null)
                {
                    m_manager.ClearInterrupt(component);
                }
                else
                {
                    m_manager.SetInterrupt(component, behaviour);
                }
            }
        }
    }
}

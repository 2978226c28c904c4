/*
 * Root node of a runtime thread-data tree for one interruptible component. Descendants reach it by
 * walking Parent links: GetInterruptibleInfo hands them the interruptible and the runtime manager,
 * and RequestRuntimeDataRefresh runs the callback supplied at construction. It passes level 0 to
 * the base and adds nothing to the hierarchical property name, so member paths begin with its
 * children's keys.
 */
using System;
using DALLETRA.Common;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    internal sealed class RuntimeInterruptibleThreadDataViewModel : RuntimeThreadDataViewModel
    {
        private IRuntimeManager m_manager;
        private Action m_refreshAction;

        public RuntimeInterruptibleThreadDataViewModel(IRuntimeManager manager, RuntimeThreadDataViewModel parent, IInterruptible interruptible, int threadId, 
            ThreadData threadData, Action refreshAction)
            : base(parent, 0, threadId, threadData)
        {
            ArgumentValidator.CheckForNullReference(manager, "manager");
            ArgumentValidator.CheckForNullReference(interruptible, "interruptible");
            ArgumentValidator.CheckForNullReference(refreshAction, "refreshAction");

            m_manager = manager;
            this.Interruptible = interruptible;
            m_refreshAction = refreshAction;
        }

        public IInterruptible Interruptible
        {
            get;
            private set;
        }

        protected override InterruptibleInfo GetInterruptibleInfo()
        {
            return new InterruptibleInfo
            {
                Interruptible = this.Interruptible,
                RuntimeManager = m_manager,
            };
        }

        protected override void RequestRuntimeDataRefresh()
        {
            // This ends the upward chain of refresh requests from every descendant.
            m_refreshAction();
        }

        /// <summary>
        /// The root contributes no key and does not call further up, so the property-name walk
        /// stops here.
        /// </summary>
        protected override void BuildHierarchicalPropertyName(IHierarchicalName name)
        {
            // nothing
        }
    }
}

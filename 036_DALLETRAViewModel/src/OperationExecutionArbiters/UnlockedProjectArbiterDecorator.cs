using System.Diagnostics.CodeAnalysis;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Server;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    /// <summary>
    /// This operation arbiter gives access to the project.  Execution is allowed only when a project exists
    /// and its password test succeeds, the test being performed without prompting the user.
    /// </summary>
    internal sealed class UnlockedProjectArbiterDecorator : ProjectExistsArbiterDecorator       
    {
        private IPasswordPromptNegationManager m_manager;

        public UnlockedProjectArbiterDecorator([NotNull] OperationExecutionArbiter arbiter, [NotNull] IMediator mediator, [NotNull] IMostRecentMessageCache cache, [NotNull] IPasswordPromptNegationManager manager)
            : base(arbiter, mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(manager, "manager");

            m_manager = manager;
        }

        public override bool CanExecuteWhenNull
        {
            // Always false. The setter ignores assignments so this cannot be changed.
            get
            {
                
                return false;
            }
            protected set
            {
                
            }
        }

        /// <summary>
        /// The base check and the password test both run inside the prompt-free scope. The
        /// &amp;&amp; means TestPassword runs only when the base check passes. If the action never
        /// runs, result stays false.
        /// </summary>
        protected override bool CanExecuteInternal(object param)
        {
            var p = this.Project;
            var result = false;

            m_manager.PerformPromptFreeOperation(
                () =>
                {
                    result =
                        base.CanExecuteInternal(param) &&       
                        p.TestPassword();  
                });

            return result;
        }
    }
}

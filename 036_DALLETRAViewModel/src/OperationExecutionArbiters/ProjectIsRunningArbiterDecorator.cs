using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    /// <summary>
    /// Only allow command execution when the project is running
    /// </summary>
    internal class ProjectIsRunningArbiterDecorator : ProjectExecutionStateArbiterDecorator
    {
        public ProjectIsRunningArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
            : base(arbiter, mediator, cache)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether execution is allowed only while the project is
        /// not running instead.
        /// </summary>
        public bool Invert { get; set; }

        protected override bool CanExecuteInternal(object param)
        {
            // The command parameter is ignored; only the inherited IsRunning state decides whether
            // the command may run.
            return IsRunning != Invert;
        }
    }
}

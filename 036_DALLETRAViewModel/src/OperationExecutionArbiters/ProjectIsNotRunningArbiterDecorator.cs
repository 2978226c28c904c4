using System.Linq;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    /// <summary>
    /// Controls execution based on whether or not a project is running
    /// </summary>
    internal class ProjectIsNotRunningArbiterDecorator : ProjectExecutionStateArbiterDecorator
    {
        /// <summary>
        /// Constructs a new ProjectIsNotRunningArbiterDecorator
        /// </summary>
        /// <param name="arbiter">The arbiter to decorate</param>
        /// <param name="mediator">The IMediator from which messages will be received</param>
        /// <param name="cache">IMostRecentMessageCache object to get most recent messages from</param>
        public ProjectIsNotRunningArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
            : base(arbiter, mediator, cache)
        {
        }

        /// <summary>
        /// Determines whether or not execution of the ICommand is allowed.
        /// </summary>
        /// <param name="param">The command parameter</param>
        /// <returns>A value indicating execution rights.</returns>
        protected override bool CanExecuteInternal(object param)
        {
            // Needs the base check to pass and the project not to be running. IsRunning starts
            // false, so until a ProjectRunning message arrives, an open project is enough.
            return base.CanExecuteInternal(param) && !IsRunning;
        }
    }
}

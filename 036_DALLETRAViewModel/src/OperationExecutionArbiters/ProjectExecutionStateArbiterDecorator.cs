using System.Linq;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    /// <summary>
    /// A base class that provides controlled execution based on a project's execution state.
    /// </summary>
    internal abstract class ProjectExecutionStateArbiterDecorator : ProjectExistsArbiterDecorator
    {
        /// <summary>
        /// Constructs a new ProjectExecutionStateArbiterDecorator
        /// </summary>
        /// <param name="arbiter">The arbiter to decorate</param>
        /// <param name="mediator">The IMediator from which messages will be received</param>
        /// <param name="cache">IMostRecentMessageCache object to get most recent messages from</param>
        protected ProjectExecutionStateArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
            : base(arbiter, mediator, cache)
        {
            bool isRunning;
            // Unlike the base constructor, this dereferences cache directly, so derived arbiters
            // need a non-null cache.
            if (cache.GetMostRecentMessage<bool>("ProjectRunning", out isRunning))
            {
                // Overrides of SetProjectIsRunning run here, before derived constructor bodies.
                // Without a cached message, IsRunning stays false.
                SetProjectIsRunning(isRunning);
            }
        }

        /// <summary>
        /// Populates the passed MessageRegistrar with message key/callback information.
        /// </summary>
        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // Registered next to the project message, so both are cleared together on Dispose.
            registrar.Add<bool>("ProjectRunning", SetProjectIsRunning);
        }

        /// <summary>
        /// Gets a value indicating whether or not the project is running.
        /// </summary>
        protected bool IsRunning { get; private set; }

        /// <summary>
        /// Sets a value indicating whether or not the project is running.
        /// </summary>
        /// <param name="isRunning">A flag indicating whether the project is running.</param>
        protected virtual void SetProjectIsRunning(bool isRunning)
        {
            IsRunning = isRunning;
        }
    }
}

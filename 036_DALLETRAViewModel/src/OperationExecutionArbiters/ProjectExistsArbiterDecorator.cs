using System.Linq;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    /// <summary>
    /// Controls execution based on a null reference to a IProject object
    /// </summary>
    internal class ProjectExistsArbiterDecorator : NullReferenceArbiterDecorator<SetCurrentProjectInfo>
    {
        /// <summary>
        /// Constructs a new ProjectExistsArbiterDecorator
        /// </summary>
        /// <param name="arbiter">The arbiter to decorate</param>
        /// <param name="mediator">The IMediator from which messages will be received</param>
        /// <param name="cache">IMostRecentMessageCache object to get most recent messages from</param>
        public ProjectExistsArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
            : base(arbiter, mediator, cache)
        {
        }

        /// <summary>
        /// Gets the SetCurrentProject message key.
        /// </summary>
        protected override string MessageKey
        {
            // Must match the key senders use for this message. It is read during construction,
            // both for registration and for the cache lookup.
            get { return "SetCurrentProject"; }
        }

        /// <summary>
        /// Gets the most recent IProject received via IMediator.
        /// </summary>
        public IProject Project
        {
            get
            {
                // A local copy keeps the null check and the read on the same reference.
                SetCurrentProjectInfo info = this.Message;

                if (info != null)
                {
                    return info.Project;
                }
                return null;
            }
        }

        /// <summary>
        /// Determines whether or not execution of the ICommand is allowed.
        /// </summary>
        /// <param name="param">The command parameter</param>
        /// <returns>A value indicating execution rights.</returns>
        protected override bool CanExecuteInternal(object param)
        {
            IProject project = this.Project;

            // Unlike the base, this tests the project inside the message. A SetCurrentProjectInfo
            // carrying a null Project therefore counts as no project.
            return (CanExecuteWhenNull && project == null) || (!CanExecuteWhenNull && project != null);
        }
    }
}

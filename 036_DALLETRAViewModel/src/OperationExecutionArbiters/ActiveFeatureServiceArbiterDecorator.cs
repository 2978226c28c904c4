namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;

    /// <summary>
    /// Arbiter to provide logic for whether a command can be executed in the context of an IFeatureService being provided by reference through a message.
    /// </summary>
    internal class ActiveFeatureServiceArbiterDecorator : NullReferenceArbiterDecorator<IFeatureService>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveFeatureServiceArbiterDecorator"/> class.
        /// </summary>
        /// <param name="arbiter">Arbiter to respect and add logic to.</param>
        /// <param name="mediator">Interface to mediator messaging.</param>
        /// <param name="cache">Source of message instance if not supplied.</param>
        public ActiveFeatureServiceArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
            : base(arbiter, mediator, cache) { }

        /// <summary>
        /// Override for key for which messages can be sent.
        /// </summary>
        protected override string MessageKey => "SetActiveFeatureService";

        /// <summary>
        /// Method supplies the decorator logic.
        /// </summary>
        /// <param name="param">passed through parameter.</param>
        /// <returns>A Boolean indicating whether the respected arbiter's decision is respected, whether the message is not null, and whether it has selected features.</returns>
        protected override bool CanExecuteInternal(object param)
        {
            // Read Message once into a local so the null check and the selection checks below all
            // look at the same instance.
            var message = Message;
            // The wrapped arbiter's decision comes first, so a false from it blocks the command
            // whatever the message holds.
            var baseValue = base.CanExecuteInternal(param);
            // Short-circuiting keeps a null message or null SelectedFeatures from throwing and
            // returns false instead. An empty array also gives false, and one selected feature is
            // enough.
            return baseValue && message != null && message.SelectedFeatures != null && message.SelectedFeatures.Length > 0;
        }
    }
}

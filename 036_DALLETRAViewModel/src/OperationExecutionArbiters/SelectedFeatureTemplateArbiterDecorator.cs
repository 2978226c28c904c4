using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
  /// <summary>
  /// Arbiter for selecting featuretemplates.
  /// </summary>
  internal sealed class SelectedFeatureTemplateArbiterDecorator : NullReferenceArbiterDecorator<FeatureTemplateViewModel>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SelectedFeatureTemplateArbiterDecorator"/> class.
    /// </summary>
    /// <param name="arbiter">The arbiter.</param>
    /// <param name="mediator">The mediator.</param>
    /// <param name="cache">The cache.</param>
    public SelectedFeatureTemplateArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache)
    {
    }

    /// <summary>
    /// Gets the message key.
    /// </summary>
    protected override string MessageKey
    {
      get
      {
        // Being a plain string, a misspelling here still compiles; it has to match the key the
        // feature template selection change is sent under, letter for letter, including case.
        return "SelectedFeatureTemplateChanged";
      }
    }
  }
}

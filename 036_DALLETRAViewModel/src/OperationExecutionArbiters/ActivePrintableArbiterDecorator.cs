/*
 * Gives the base NullReferenceArbiterDecorator the IPrintable type and the "SetActivePrintable"
 * message key; everything else comes from the base class.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
  internal sealed class ActivePrintableArbiterDecorator: NullReferenceArbiterDecorator<IPrintable>
  {
    protected override string MessageKey
    {
      get
      {
        return "SetActivePrintable";
      }
    }

    public ActivePrintableArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache): base(arbiter, mediator, cache)
    {
    }
  }
}

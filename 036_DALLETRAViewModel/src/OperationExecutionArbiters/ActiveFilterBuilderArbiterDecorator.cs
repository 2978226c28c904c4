/*
 * Specialises the null-reference arbiter decorator for IFilterBuilder. Its only addition is the
 * fixed message key "SetActiveFilterBuilder", exposed to the base class through MessageKey.
 */
using System.Windows;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
	internal class ActiveFilterBuilderArbiterDecorator : NullReferenceArbiterDecorator<IFilterBuilder>
	{
		public ActiveFilterBuilderArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
			: base(arbiter, mediator, cache)
		{ }

		protected override string MessageKey
		{
			get { return "SetActiveFilterBuilder"; }
		}
	}
}

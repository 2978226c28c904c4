/*
 * Base for menu items that act on the selected limitable object of the most recent filter builder.
 * GetArbiter wraps the base arbiter in a project-not-running decorator and then a filter
 * decorator. ExecuteCommand reads the builder back from that outer decorator's Message, so the two
 * overrides depend on each other.
 */
using System;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
namespace DALLETRA.ViewModel.MenuItems
{
	internal abstract class FilterMenuItemViewModelBase : MessageCacheMenuItemViewModel
	{
		protected FilterMenuItemViewModelBase(IMediator mediator, IMostRecentMessageCache cache, string header)
			: base(mediator, cache)
		{
			Header = header;
		}

		protected sealed override DALLETRA.MvvmCore.OperationExecutionArbiter GetArbiter(DALLETRA.MvvmCore.OperationExecutionArbiter baseArbiter)
		{
			IMediator m = Mediator;
			IMostRecentMessageCache c = Cache;

			return new LimitableFilterArbiterDecorator(new ProjectIsNotRunningArbiterDecorator(baseArbiter, m, c), m, c)
			{
				CanExecuteWhenFilterIsNull = CanExecuteWhenFilterIsNull
			};
		}

		protected abstract bool CanExecuteWhenFilterIsNull { get; }

		protected abstract Action<LimitableObject> LimitableObjectAction { get; }

		protected override void ExecuteCommand(object parameter)
		{
			var filterBuilder = (CanExecuteCommandArbiter as LimitableFilterArbiterDecorator).Message;
			LimitableObject lo = filterBuilder == null ? null : filterBuilder.GetSelectedLimitable();

			// A null filter builder or no selected limitable object leaves the command doing
			// nothing.
			if (lo != null)
				LimitableObjectAction(lo);
		}
	}
}

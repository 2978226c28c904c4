/*
 * Ties a view model's lifetime to its view. The constructor subscribes to the view's loaded and
 * unloaded notifications. On unload it runs Unload, which by default discards the view model, and
 * then detaches both handlers even if Unload throws.
 */
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;


namespace DALLETRA.ViewModel
{
	public abstract class UnloadingViewModelBase : MediatorViewModel
	{
		protected UnloadingViewModelBase(Cinch.IViewAwareStatus status, IMediator mediator)
			: base(mediator)
		{
			ArgumentValidator.CheckForNullReference(status, "status");
			status.ViewLoaded += ViewLoaded;
			status.ViewUnloaded += ViewAwareStatus_ViewUnloaded;
			Status = status;
		}

		protected virtual void ViewLoaded()
		{
		}

		protected Cinch.IViewAwareStatus Status { get; private set; }

		private void ViewAwareStatus_ViewUnloaded()
		{
			try
			{
				Unload();
			}
			finally
			{
				// The handlers are removed in finally so that a failing Unload still releases the
				// view's references to this view model.
				var status = Status;
				status.ViewLoaded -= ViewLoaded;
				status.ViewUnloaded -= ViewAwareStatus_ViewUnloaded;
			}
		}

		protected virtual void Unload()
		{
			Discard();
		}
	}
}

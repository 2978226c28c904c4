/*
 * Base for dialog view models that end through a proceed command and can ask the view to move
 * keyboard focus. The constructor builds ProceedCommand from the virtual CreateProceedCommand,
 * which by default wraps Proceed and CanProceed. Proceed sets DialogResult to true. When the view
 * model is discarded, it sends the "Discard" message through the mediator with DiscardKey, but
 * only if a key was assigned.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;


namespace DALLETRA.ViewModel
{
	public abstract class DialogViewModelBase : UnloadingViewModelBase, IFocusService
	{
		protected DialogViewModelBase(Cinch.IViewAwareStatus status, IMediator mediator)
			: base(status, mediator)
		{
			// This is a virtual call made during construction, so an override of
			// CreateProceedCommand or CanProceed runs before the derived constructor body has run.
			ProceedCommand = CreateProceedCommand();
		}

		protected virtual ICommand CreateProceedCommand()
		{
			return new RelayCommand(Proceed, CanProceed);
		}

		protected virtual bool CanProceed(object param = null)
		{
			return true;
		}

		protected virtual void Proceed(object param = null)
		{
			DialogResult = true;
		}

		public ICommand ProceedCommand { get; private set; }

		private bool? m_dialogResult;
		public bool? DialogResult
		{
			get
			{
				return m_dialogResult;
			}
			protected set
			{ SetProperty(ref m_dialogResult, value, () => DialogResult); }
		}

		public event Action<IFocusService, string> FocusRequested;

		protected void OnFocusRequested()
		{
			OnFocusRequested(null);
		}

		/// <summary>
		/// Copying the delegate to a local first means a handler removed between the null check and
		/// the call cannot cause a null invocation; a null elementName is passed through unchanged.
		/// </summary>
		protected void OnFocusRequested(string elementName)
		{
			var r = FocusRequested;
			if (r != null)
			{r(this, elementName);}
		}

		public object DiscardKey { get; set; }

		protected override void OnDiscarding()
		{
			base.OnDiscarding();
			var key = DiscardKey;
			if (key != null)
			{
				Mediator.NotifyColleagues("Discard", key);
			}
		}
	}
}

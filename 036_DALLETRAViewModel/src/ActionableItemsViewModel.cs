/*
 * Base view model that offers current, previous and next item navigation as commands, each calling
 * an abstract step a subclass supplies and allowed only while the subclass reports CanActionItem.
 * Two bindable flags, AutoPanAndZoom and AutoSelect, start true and are set through SetProperty.
 */
using System.Windows.Input;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel
{
	internal abstract class ActionableItemsViewModel : WorkspaceViewModelBase
	{
		protected ActionableItemsViewModel(IMediator mediator)
			: base(mediator)
		{
			SetCommands();

			// These assignments repeat the fields' initial true values, but go through the
			// property setters.
			AutoPanAndZoom = true;
			AutoSelect = true;
		}

		private void SetCommands()
		{
			// Each predicate reads the abstract CanActionItem when queried, so subclass state
			// decides whether all three commands can run.
			GoToCurrentCommand = new RelayCommand(o => GoToCurrent(), o => CanActionItem);
			GoToPreviousCommand = new RelayCommand(o => GoToPrevious(), o => CanActionItem);
			GoToNextCommand = new RelayCommand(o => GoToNext(), o => CanActionItem);
		}

		public ICommand GoToCurrentCommand { get; private set; }
		public ICommand GoToPreviousCommand { get; private set; }
		public ICommand GoToNextCommand { get; private set; }

		private bool m_autoPanAndZoom = true;

		public bool AutoPanAndZoom
		{
			get { return m_autoPanAndZoom; }
			set { SetProperty(ref m_autoPanAndZoom, value, () => AutoPanAndZoom); }
		}

		protected abstract bool CanActionItem { get; }

		private bool m_autoSelect = true;

		public bool AutoSelect
		{
			get { return m_autoSelect; }
			set { SetProperty(ref m_autoSelect, value, () => AutoSelect); }
		}

		protected abstract void GoToCurrent();

		protected abstract void GoToPrevious();

		protected abstract void GoToNext();
	}
}

/*
 * Dialog view model that tracks which workspace inside the filter manager window last received
 * focus. On each focus event it clears the active flags of the previously focused workspace, sets
 * them on the new one, and remembers the new one in m_lastFocusedViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel
{
	[ExportViewModel("DALLETRA.ViewModel.FilterManagerWindowViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class FilterManagerWindowViewModel : DialogViewModelBase
	{
		[ImportingConstructor]
		public FilterManagerWindowViewModel(IViewAwareStatus status, IMediator mediator)
			: base(status, mediator)
		{
			SetCommands();
		}

		private void SetCommands()
		{
			GotFocusCommand = new SimpleCommand<object, EventToCommandArgs>(GotFocusCommandExecuted);
		}

		public ICommand GotFocusCommand { get; private set; }

		private void GotFocusCommandExecuted(EventToCommandArgs args)
		{
			var viewModel = args.CommandParameter as WorkspaceViewModelBase;

			if (viewModel != null)
			{
				WorkspaceViewModelBase lastFocusedViewModel = m_lastFocusedViewModel;

				// Refocusing the same workspace leaves its flags untouched; parameters that are
				// not workspaces are ignored and do not change the remembered one.
				if (lastFocusedViewModel != viewModel)
				{
					if (lastFocusedViewModel != null)
					{
						lastFocusedViewModel.IsActive = false;
						lastFocusedViewModel.IsActiveDocument = false;
					}

					viewModel.IsActive = true;
					viewModel.IsActiveDocument = true;
				}

				m_lastFocusedViewModel = viewModel;
			}
		}

		private WorkspaceViewModelBase m_lastFocusedViewModel;
	}
}

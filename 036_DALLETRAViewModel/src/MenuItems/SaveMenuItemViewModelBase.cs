/*
 * Base for save-style menu items driven by an active-saveable monitor. The monitor's StateChanged
 * event refreshes header and tooltip from its SaveName and prompts command re-evaluation, while
 * enabling reads CanSave. Derived classes supply the text formats and the actual save call.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;


namespace DALLETRA.ViewModel.MenuItems
{
	internal abstract class SaveMenuItemViewModelBase : MenuItemViewModelBase
	{
		protected abstract string GetHeader(string saveName);
		protected abstract string GetToolTipText(string saveName);
		protected abstract void PerformSaveOperation(IActiveSaveableMonitor monitor);

		protected SaveMenuItemViewModelBase(
			IMediator mediator,
			IActiveSaveableMonitor monitor)
			: base(mediator)
		{
			ArgumentValidator.CheckForNullReference(monitor, "monitor");

			m_monitor = monitor;
			monitor.StateChanged += Monitor_StateChanged;

			// Called once here so the texts are set before the first state change; this calls the
			// abstract formatters from the base constructor, before derived constructor bodies
			// run.
			UpdateHeaderAndToolTipText();
		}

		private void Monitor_StateChanged(object sender, EventArgs e)
		{
			UpdateHeaderAndToolTipText();
			// Makes WPF re-query CanExecuteCommand, since CanSave may have changed along with the
			// state.
			CommandManager.InvalidateRequerySuggested();
		}

		private void UpdateHeaderAndToolTipText()
		{
			string saveName = m_monitor.SaveName;

			Header = GetHeader(saveName);
			ToolTipText = GetToolTipText(saveName);
		}

		public string ToolTipText
		{
			get
			{
				return m_toolTipText;
			}
			private set
			{
				SetProperty(ref m_toolTipText, value,
					() => ToolTipText);
			}
		}
		private string m_toolTipText;

		protected override bool CanExecuteCommand(object parameter)
		{
			return m_monitor.CanSave;
		}

		protected override void ExecuteCommand(object parameter)
		{
			PerformSaveOperation(m_monitor);
		}

		protected override void OnDiscarding()
		{
			base.OnDiscarding();

			// Detaching stops the monitor from keeping this discarded item alive and updating it.
			m_monitor.StateChanged -= Monitor_StateChanged;
		}

		private IActiveSaveableMonitor m_monitor;
	}
}

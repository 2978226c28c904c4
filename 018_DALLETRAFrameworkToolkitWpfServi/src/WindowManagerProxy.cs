using System;
using System.Windows;
using DALLETRA.Common;

namespace DALLETRA.FrameworkToolkit.Wpf.Services
{
	/// <summary>
	/// Forwards the base class's window-opening and window-closed hooks to delegates supplied at
	/// construction. Each delegate runs after the base hook, on the window's thread, and receives
	/// the state passed to Open.
	/// </summary>
	public sealed class WindowManagerProxy<T> : WindowManagerBase<T> where T : Window, new()
	{
		private Action<T, object> m_openingAction;
		private Action<T, object> m_closedAction;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public WindowManagerProxy(Action<T, object> openingAction, Action<T, object> closedAction)
		{
			// Both delegates are required because the overridden hooks call them without null
			// checks.
			ArgumentValidator.CheckForNullReference(openingAction, "openingAction");
			ArgumentValidator.CheckForNullReference(closedAction, "closedAction");
			m_openingAction = openingAction;
			m_closedAction = closedAction;
		}

		protected override void OnWindowOpening(T window, object state)
		{
			base.OnWindowOpening(window, state);
			m_openingAction(window, state);
		}
		
		protected override void OnWindowClosed(T window, object state)
		{
			base.OnWindowClosed(window, state);
			m_closedAction(window, state);
		}
	}
}

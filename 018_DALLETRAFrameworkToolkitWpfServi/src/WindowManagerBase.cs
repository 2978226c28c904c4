using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DALLETRA.FrameworkToolkit.Wpf.Services.Contracts;
using DALLETRA.TransformFramework;

namespace DALLETRA.FrameworkToolkit.Wpf.Services
{
	/// <summary>
	/// Runs at most one window of type T at a time, each on its own STA background thread with its
	/// own dispatcher loop; Open and Close may be called from any thread.
	/// </summary>
	public class WindowManagerBase<T> : IWindowManager where T : Window, new()
	{
		// Lock.
		private object m_lock = new object();

		// Window.
		private T m_window;

		// State.
		private object m_state;

		// Manual reset event.
		private ManualResetEvent m_mre;

		// Close requested flag.
		private bool m_closeRequested;

		// Is window open flag.
		private bool m_isOpen;

		// Constructor.
		public WindowManagerBase()
		{
		}

		// Open the window.

		public bool Open(object state)
		{
			lock (m_lock)
			{
				// A second Open while a window is live is refused rather than queued; the caller
				// sees false.
				if (IsOpen)
				{
					return false;
				}
				else
				{
					// Set before the thread starts so a concurrent Open, which waits on the same
					// lock, sees the window as taken.
					IsOpen = true;

					m_state = state;

					Thread t = new Thread(ShowSta);
					// WPF windows must be created on an STA thread, and this thread then owns the
					// window.
					t.SetApartmentState(ApartmentState.STA);
					// Background so a window left open does not keep the process alive at exit.
					t.IsBackground = true;
					t.Start();

					return true;
				}
			}
		}

		public T Window
		{
			get { return m_window; }
		}

		// Show a window.

		private void ShowSta()
		{
			// Create window.
			T w = new T();
			w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			w.Topmost = true;
			m_window = w;

			// Call hook.
			OnWindowOpening(m_window, m_state);

			// Configure script window.
			m_window.Activated += delegate { m_window.Topmost = false; };
			// Topmost is set only until the first activation so the new window comes to the front
			// without staying above everything.
			m_window.Show();
			m_window.Activate();
			m_window.Focus();

			// Execute windows's dispatcher.
			m_window.Closed += delegate
			{
				// Call hook.
				OnWindowClosed(m_window, m_state);

				// Clear members.
				IsOpen = false;
				lock (m_lock)
				{
					// Ending the dispatcher makes Dispatcher.Run below return, which lets this
					// thread finish.
					m_window.Dispatcher.InvokeShutdown();
					m_window = default(T);
					m_closeRequested = false;
				}
			};

			// Blocks this thread, pumping the window's messages until InvokeShutdown in the Closed
			// handler.
			Dispatcher.Run();

			// Set the closing event.
			SignalClosingWaitHandle(m_mre);
		}

		// Hook for derived classes to do something when win is opening.
		protected virtual void OnWindowOpening(T window, object state)
		{
		}

		// Hook for derived classes to do something when win is closed.
		protected virtual void OnWindowClosed(T window, object state)
		{
		}

		// Signaling the event guarantees that the window has finished closing.
		// (Takes in wh so a non-volatile field is not read more than once.)
		private void SignalClosingWaitHandle(EventWaitHandle wh)
		{
			// Null when the window closed on its own with no Close call waiting.
			if (wh != null)
			{
				try
				{
					// Close may already have disposed the event after its timeout, so a failed Set
					// is ignored.
					wh.Set();
				}
				catch
				{
				}
			}
		}

		public bool CloseRequested
		{
			get
			{
				return m_closeRequested;
			}
		}

		public void Close()
		{
			bool doWait = false;

			lock (m_lock)
			{
				// Only the first Close call for a given window waits; repeat calls return at once.
				if (IsOpen && !m_closeRequested)
				{
					m_closeRequested = doWait = true;
					m_mre = new ManualResetEvent(false);

					// Make local to avoid race conditions against the window closure logic.
					T w = m_window;
					if (w != null)
					{
						Dispatcher dispatcher = w.Dispatcher;
						// Calling the window directly from its own thread avoids queuing work onto
						// a dispatcher that this same thread would then block on.
						if (dispatcher == Dispatcher.CurrentDispatcher)
						{
							Close(w);
						}
						else
						{
							dispatcher.BeginInvoke((Action)delegate { Close(w); });
						}
					}
				}
			}

			if (doWait)
			{
				// Made local var so the field is read only once.
				ManualResetEvent mre = m_mre;
				if (mre != null)
				{
					// Waits at most 2000 ms for the window thread to finish, so a hung window
					// cannot block the caller forever.
					mre.WaitOne(2000);
					mre.Dispose();
				}
				m_mre = null;
			}
		}

		// Serialize access to window close.
		private static void Close(Window w)
		{
			try
			{
				w.Close();
			}
			catch
			{
			}
		}

		public bool IsOpen
		{
			get
			{
				lock (m_lock)
				{
					return m_isOpen;
				}
			}

			private set
			{
				lock (m_lock)
				{
					// We should only raise the event if we change state.
					if (m_isOpen != value)
					{
						m_isOpen = value;
						// The event is raised on another thread, so handlers never run while this
						// lock is held.
						ThreadCoordinator.GetCoordinator().StartNewThread(OnIsOpenChanged, null);
					}
				}
			}
		}

		/// <summary>
		/// Indicates that <see cref="IsOpen"/> has changed.
		/// Could occur on any thread.
		/// </summary>
		public event EventHandler IsOpenChanged;

		private void OnIsOpenChanged(object param)
		{
			EventHandler e = IsOpenChanged;
			if (e != null)
			{
				e(this, EventArgs.Empty);
			}
		}
	}
}

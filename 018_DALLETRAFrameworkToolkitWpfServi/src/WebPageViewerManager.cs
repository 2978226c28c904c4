using System;
using DALLETRA.FrameworkToolkit.Wpf.Services.Contracts;

namespace DALLETRA.FrameworkToolkit.Wpf.Services
{
	public sealed class WebPageViewerManager : IWebPageViewerManager
	{
		// Proxy window manager.
		private WindowManagerProxy<WebPageViewerWindow> m_proxy;

		// Lock.
		private object m_lock = new object();

		public WebPageViewerManager()
		{
			// The proxy forwards the base class open and close hooks to the two methods below.
			m_proxy = new WindowManagerProxy<WebPageViewerWindow>(OnWindowOpening, OnWindowClosed);
		}

		/// <summary>
		/// Shows this instance.
		/// </summary>
		public void Show(IUriSource source)
		{
			m_proxy.Open(source);
		}

		private void OnWindowOpening(WebPageViewerWindow window, object state)
		{
			IUriSource source = (IUriSource)state;
			window.Browser.Source = source.Source;
			// Subscribed on open and removed on close, so a source never holds a handler for a
			// closed window.
			source.SourceChanged += Source_SourceChanged;
		}

		private void OnWindowClosed(WebPageViewerWindow window, object state)
		{
			IUriSource source = (IUriSource)state;
			source.SourceChanged -= Source_SourceChanged;
		}

		private void Source_SourceChanged(object sender, EventArgs e)
		{
			// We can't capture the state in the lambda function because it's the
			// same object for all windows levels.  Instead, re-query the window
			// and IUriSource as every call will be with the latest values; the
			// window is protected by a lock.
			lock (m_lock)
			{
				// Skips updates once closing has begun, since the window's dispatcher may already
				// be shut down.
				if (m_proxy.IsOpen && !m_proxy.CloseRequested)
				{
					var window = m_proxy.Window;
					var source = (IUriSource)sender;
					// The browser belongs to the window thread, so the new address is marshalled
					// there rather than set from the raising thread.
					window.Dispatcher.BeginInvoke
					(
						(Action)delegate
						{
							// Ignore the access exception if the window is already
							// shutting down.
							try
							{
								window.Browser.Source = source.Source;
							}
							catch
							{
							}
						}
					);
				}
			}
		}

		public void Close()
		{
			m_proxy.Close();
		}

		public bool IsOpen
		{
			get { return m_proxy.IsOpen; }
		}

		public event EventHandler IsOpenChanged
		{
			add { m_proxy.IsOpenChanged += value; }
			remove { m_proxy.IsOpenChanged -= value; }
		}
	}
}

using System;
using System.Threading;
using DALLETRA.Common;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server.Services;

namespace DALLETRA.TransformFramework
{
	/// <summary>
	/// This class is a timer which periodically calls ping on a particular service
	/// at a fixed interval.
	/// </summary>
	public sealed class ServiceMonitor : IDisposable
    {
		#region Fields

		private readonly int m_interval;
		private IPingService m_service;
		private Timer m_timer;

		#endregion // Fields

		#region Construction

		/// <summary>
		/// Encapsulates calling 'Ping' to determine comms reliability
		/// with the specified service and also the transport channel. The service
		/// is pinged every 30 seconds.
		/// </summary>
		/// <param name="service">The service to monitor.</param>
		public ServiceMonitor(IPingService service)
			: this(service, 30000)
		{ }

		/// <summary>
		/// Encapsulates calling 'Ping' to determine comms reliability
		/// with the specified service and also the transport channel.
		/// </summary>
		/// <param name="service">The service to monitor.</param>
		/// <param name="interval">The period in milliseconds between calls
		/// to ping the service. This value cannot be less than zero.</param>
		/// <exception cref="System.ArgumentNullException">
		/// Thrown if the specified <paramref name="service"/> is null.
		/// </exception>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// Thrown if the specified <paramref name="interval"/> is
		/// less than zero.
		/// </exception>
		public ServiceMonitor(IPingService service, int interval)
		{
			ArgumentValidator.CheckForNullReference(service, "service");

			if (interval < 0)
			{
				throw new ArgumentOutOfRangeException("interval",
					"Must be greater than or equal to zero.");
			}

			m_service = service;
			m_interval = interval;

			// The timer is created without a due time; ResetTimer arms it after the fields it uses
			// are assigned.
			m_timer = new Timer(TimerTriggered);
			ResetTimer();
		}

		#endregion // Construction

		#region Private members

		private void TimerTriggered(object state)
		{
			try
			{
				// The timer is one-shot and re-armed only after a successful ping, so calls never
				// overlap. A failing ping is swallowed and stops all further pings.
				m_service.Ping();
				ResetTimer();
			}
			catch
			{
			}
		}

		private void ResetTimer()
		{
			// Infinite period makes each arm a single shot; an interval of 0 pings again
			// immediately after every success.
			m_timer.Change(m_interval, Timeout.Infinite);
		}

		#endregion // Private members

		#region IDisposable Members

		public void Dispose()
		{
			// Disposing the timer stops further pings; the service itself is not disposed here.
			m_timer.Dispose();
        }

        #endregion

    }
}

using System;
using System.Linq;
using System.Threading;

namespace DALLETRA.LicenceFacilitator
{
	/// <summary>
	/// The licence made of the activated records: it supports the options of any of them and lists
	/// their client ids; the rest is described by the main record, a full licence before a trial.
	/// Invalidated is raised once, when the licence expires or Invalidate() is called.
	/// </summary>
	internal sealed class Licence : ILicence
	{
		private static readonly TimeSpan s_expiryCheckInterval = TimeSpan.FromHours(1);

		private readonly LicenceData[] m_records;
		private readonly LicenceData m_main;
		private readonly Timer m_expiryTimer;
		private readonly object m_sync = new object();
		private bool m_isInvalid;

		internal Licence(LicenceData[] records)
		{
			m_records = records;
			m_main = records.OrderBy(r => r.IsTrial).ThenByDescending(r => r.ExpiryDate ?? DateTime.MaxValue).First();
			if (m_main.ExpiryDate != null)
				m_expiryTimer = new Timer(CheckExpiry, null, TimeSpan.Zero, s_expiryCheckInterval);
		}

		public string Description
		{
			get { return m_main.Description; }
		}

		public string LicensedTo
		{
			get { return m_main.UserDisplayName; }
		}

		public string Key
		{
			get { return m_main.LicenceKey; }
		}

		public bool IsTrialLicence
		{
			get { return m_main.IsTrial; }
		}

		public DateTime? ExpiryDate
		{
			get { return m_main.ExpiryDate; }
		}

		public bool Supports(LicenceOption option)
		{
			return !IsInvalid && m_records.Any(r => (r.Options & option) == option);
		}

		public Guid[] ClientIds
		{
			get { return m_records.Where(r => r.ClientId != null).Select(r => r.ClientId.Value).Distinct().ToArray(); }
		}

		public event EventHandler Invalidated;

		public bool IsInvalid
		{
			get { return m_isInvalid; }
		}

		private void CheckExpiry(object state)
		{
			DateTime? expiryDate = m_main.ExpiryDate;
			if (expiryDate != null && expiryDate.Value <= DateTime.Now)
				Invalidate();
		}

		internal void Invalidate()
		{
			lock (m_sync)
			{
				if (m_isInvalid)
					return;
				m_isInvalid = true;
			}
			if (m_expiryTimer != null)
				m_expiryTimer.Dispose();
			EventHandler handler = Invalidated;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}

using System;
using System.Text;

namespace DALLETRA.LicenceFacilitator
{
	/// <summary>
	/// Stored licence record. Status and ExpiryDate are set by LicensingHelper.Update; the record is
	/// persisted by LicenceDataCache.
	/// </summary>
	[Serializable]
	internal sealed class LicenceData : ILicenceData
	{
		private readonly LicenceOption m_options;
		private readonly bool m_isTrial;
		private readonly string m_licenceKey;
		private readonly bool m_redacted;
		private readonly string m_userDisplayName;
		private readonly Guid? m_clientId;

		internal LicenceData(string licenceKey, bool redacted, string userName, Guid? clientId, bool isTrial, LicenceOption options)
		{
			m_licenceKey = licenceKey;
			m_redacted = redacted;
			m_userDisplayName = userName;
			m_clientId = clientId;
			m_isTrial = isTrial;
			m_options = options;
		}

		public LicenceOption Options
		{
			get { return m_options; }
		}

		internal bool IsTrial
		{
			get { return m_isTrial; }
		}

		public string Description
		{
			get { return String.Format("{0} ({1})", m_isTrial ? "Trial licence" : "Licence", m_options); }
		}

		public string LicenceKey
		{
			get { return m_licenceKey; }
		}

		public bool Redacted
		{
			get { return m_redacted; }
		}

		public string HardwareId { get; set; }

		public string ActivationKey { get; set; }

		public string UserDisplayName
		{
			get { return m_userDisplayName; }
		}

		/// <summary>
		/// The whitespace-normalised user name, packed into the user-name validation field.
		/// </summary>
		public byte[] ByteEncodedUserValidationName
		{
			get
			{
				return GetByteEncodedString(LicensingHelper.GetValidationUserName(m_userDisplayName),
				                            LicensingHelper.LicenceUserNameByteCount);
			}
		}

		public Guid? ClientId
		{
			get { return m_clientId; }
		}

		public LicenceStatus Status { get; set; }

		public DateTime? ExpiryDate { get; set; }

		/// <summary>
		/// Whole days left, rounded up; null when the licence has no expiry date.
		/// </summary>
		public int? DaysToExpiry
		{
			get
			{
				DateTime? expiryDate = ExpiryDate;
				return expiryDate == null ? (int?)null : (int)Math.Ceiling((expiryDate.Value - DateTime.Now).TotalDays);
			}
		}

		public void Update()
		{
			LicensingHelper.Update(this, false);
		}

		public ActivationOutcome Activate()
		{
			return LicensingHelper.Activate(this);
		}

		public void Invalidate()
		{
			LicensingHelper.Update(this, true);
		}

		/// <summary>
		/// Packs the UTF-8 bytes of the value into a field of exactly byteCount bytes: longer values
		/// are cut off, shorter ones padded with zeros.
		/// </summary>
		internal static byte[] GetByteEncodedString(string value, int byteCount)
		{
			byte[] field = new byte[byteCount];
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? String.Empty);
			Array.Copy(bytes, field, Math.Min(bytes.Length, byteCount));
			return field;
		}

		/// <summary>
		/// A redacted key shows only its last group.
		/// </summary>
		public override string ToString()
		{
			string key = m_licenceKey ?? String.Empty;
			if (m_redacted && key.Length > 5)
				key = new string('*', key.Length - 5) + key.Substring(key.Length - 5);
			return String.Format("{0}Licence '{1}' for '{2}' (client id {3}): {4}, {5}, expiry {6}",
			                     Environment.NewLine, key, m_userDisplayName, m_clientId, Description, Status, ExpiryDate);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace DALLETRA.LicenceFacilitator
{
	/// <summary>
	/// Store of licence records, saved through LicenceSettings. Records are brought up to date
	/// whenever they are read; a manipulated clock invalidates them all.
	/// </summary>
	public class LicenceDataCache : ILicenceDataCache
	{
		private readonly LicenceSettings m_settings = new LicenceSettings();
		private List<LicenceData> m_records;
		private bool m_clockManipulationReported;

		/// <summary>
		/// Raised once per cache, the first time the records are read on a manipulated clock.
		/// </summary>
		public event EventHandler ClockManipulationDetected;

		private List<LicenceData> Records
		{
			get
			{
				if (m_records == null)
					m_records = m_settings.Licences ?? new List<LicenceData>();
				return m_records;
			}
		}

		private List<LicenceData> GetUpdatedRecords()
		{
			List<LicenceData> records = Records;
			bool clockManipulated = LicensingHelper.DetectClockManipulation();
			foreach (LicenceData record in records)
			{
				if (clockManipulated)
					record.Invalidate();
				else
					record.Update();
			}
			if (clockManipulated && !m_clockManipulationReported)
			{
				m_clockManipulationReported = true;
				EventHandler handler = ClockManipulationDetected;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
			return records;
		}

		public ILicenceData[] GetLicenceData()
		{
			return GetUpdatedRecords().ToArray<ILicenceData>();
		}

		/// <summary>
		/// A key already present gives KeyExists with its record; a key that does not validate for the
		/// user name and client id gives KeyIsNotValid and no record. A new record is saved at once.
		/// </summary>
		public LicenceDataResult CreateLicenceData(string licenceKey, bool redacted, string userName, Guid? clientId, out ILicenceData licenceData)
		{
			LicenceData existing = FindRecord(licenceKey);
			if (existing != null)
			{
				licenceData = existing;
				return LicenceDataResult.KeyExists;
			}

			bool isTrial;
			LicenceOption options;
			if (!LicensingHelper.IsLicenceKeyValid(licenceKey, LicensingHelper.GetValidationUserName(userName), clientId, out isTrial, out options))
			{
				licenceData = null;
				return LicenceDataResult.KeyIsNotValid;
			}

			LicenceData record = new LicenceData(licenceKey, redacted, userName, clientId, isTrial, options);
			record.Update();
			Records.Add(record);
			Save();
			licenceData = record;
			return LicenceDataResult.KeyIsValid;
		}

		private LicenceData FindRecord(string licenceKey)
		{
			return Records.FirstOrDefault(r => String.Equals(r.LicenceKey, licenceKey, StringComparison.OrdinalIgnoreCase));
		}

		public bool KeyExists(string licenceKey)
		{
			return FindRecord(licenceKey) != null;
		}

		public bool KeyIsActivated(string licenceKey)
		{
			LicenceData record = FindRecord(licenceKey);
			if (record == null)
				return false;
			record.Update();
			return record.Status == LicenceStatus.Activated;
		}

		/// <summary>
		/// The licence made of every activated record, or null when there is none.
		/// </summary>
		public ILicence CreateLicence()
		{
			LicenceData[] activated = GetUpdatedRecords()
				.Where(r => r.Status == LicenceStatus.Activated || r.Status == LicenceStatus.Expiring)
				.ToArray();
			return activated.Length == 0 ? null : new Licence(activated);
		}

		public void Save()
		{
			m_settings.Licences = Records;
			m_settings.Save();
		}
	}
}

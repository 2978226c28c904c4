/*
 * Store of licence records that lists and creates them by key, checks activation, builds a licence
 * and saves.
 */
using System;

namespace DALLETRA.LicenceFacilitator
{
	public interface ILicenceDataCache
	{
		ILicenceData[] GetLicenceData();

		LicenceDataResult CreateLicenceData(string licenceKey, bool redacted, string userName, Guid? clientId, out ILicenceData licenceData);

		bool KeyIsActivated(string licenceKey);

		ILicence CreateLicence();

		void Save();
	}
}

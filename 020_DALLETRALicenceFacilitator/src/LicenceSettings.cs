using System.Collections.Generic;
using System.Configuration;

namespace DALLETRA.LicenceFacilitator
{
	/// <summary>
	/// The stored licence records, kept per user and assembly in isolated storage.
	/// </summary>
	[SettingsProvider(typeof(IsolatedStorageSettingsProvider))]
	internal sealed class LicenceSettings : ApplicationSettingsBase
	{
		[UserScopedSetting]
		public List<LicenceData> Licences
		{
			get { return (List<LicenceData>)this["Licences"]; }
			set { this["Licences"] = value; }
		}
	}
}

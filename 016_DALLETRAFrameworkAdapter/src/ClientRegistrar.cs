using System;
using System.Linq;
using DALLETRA.LicenceFacilitator;

namespace DALLETRA.FrameworkAdapter
{
	/// <summary>
	/// Facilitates the registration of licence keys owned or maintained by external code.
	/// </summary>
	public static class ClientRegistrar
	{
		private static ILicenceDataCache s_cache;

		/// <summary>
		/// Gets or sets the licence-data cache used by the registrar.
		/// It is initialised with a default cache if required.
		/// </summary>
		internal static ILicenceDataCache Cache
		{
			// Lazy creation is not locked; concurrent first calls may each create a cache, and the
			// last assignment wins.
			get { return s_cache ?? (s_cache = new LicenceDataCache()); }
			set { s_cache = value; }
		}


		public static RegistrationResult RegisterLicence(string licenceKey, string licenseeName, Guid clientId)
		{
			var cache = Cache;

			ILicenceData ld;

			RegistrationResult result;

			// Only KeyIsValid and KeyExists proceed; any other result reports the key as not valid.
			switch (cache.CreateLicenceData(licenceKey, true, licenseeName, clientId, out ld))
			{
				case LicenceDataResult.KeyIsValid:
					result = Activate(ld, cache);
					break;
				case LicenceDataResult.KeyExists:
					// An existing key that was never activated is activated now instead of
					// reporting success.
					if (cache.KeyIsActivated(licenceKey))
						result = RegistrationResult.Ok;
					else
						result = Activate(ld, cache);
					break;
				default:
					result = RegistrationResult.KeyIsNotValid;
					break;
			}

			return result;
		}


		private static RegistrationResult Activate(ILicenceData ld, ILicenceDataCache cache)
		{
			RegistrationResult result;

			var outcome = ld.Activate();
			switch (outcome.Result)
			{
				case ActivationResult.Ok:
					// Only a new activation gives a new validity period and changes the licence data,
					// so only that outcome is saved.
					cache.Save();
					result = RegistrationResult.Ok;
					break;
				case ActivationResult.AlreadyActivated:
					result = RegistrationResult.Ok;
					break;
				default:
					result = RegistrationResult.FailedToActivate;
					break;
			}

			return result;
		}


		public static LicenceQueryResult GetStatus(string licenceKey, Guid clientId)
		{
			var cache = Cache;

			// always get the latest data from the cache

			var lds = cache.GetLicenceData();
			// A key registered under a different client id is treated as not found.
			var ld = lds.FirstOrDefault(l =>
			{
				return (l.LicenceKey == licenceKey) && (l.ClientId == clientId);
			});

			LicenceQueryResult result;

			if (ld == null)
			{
				// The parameterless result stands for no matching licence.
				result = new LicenceQueryResult();
			}
			else if (ld.Status == LicenceStatus.Expiring)
			{
				// Expiring licences report the remaining time instead of a status.
				var ts = CreateTimeSpan(ld.DaysToExpiry);
				result = new LicenceQueryResult(ts);
			}
			else
			{
				result = new LicenceQueryResult(ld.Status);
			}

			return result;
		}


		private static TimeSpan CreateTimeSpan(int? days)
		{
			// A missing day count becomes zero days, e.g. null gives TimeSpan.Zero.
			int d = (days == null) ? 0 : days.Value;

			return new TimeSpan(d, 0, 0, 0);
		}
	}
}

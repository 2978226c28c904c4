/*
 * Read-only view of a licence: holder, key, trial and expiry details, supported options, client
 * ids and invalidation notice.
 */
using System;

namespace DALLETRA.LicenceFacilitator
{
	public interface ILicence
	{
		string Description { get; }

		string LicensedTo { get; }

		string Key { get; }

		bool IsTrialLicence { get; }

		DateTime? ExpiryDate { get; }

		bool Supports(LicenceOption option);

		Guid[] ClientIds { get; }

		event EventHandler Invalidated;

		bool IsInvalid { get; }
	}
}

/*
 * Per-key licence record with options, redaction flag and validation name bytes.
 * LicensingHelper.Activate writes HardwareId and ActivationKey and then calls Update, which
 * recomputes status.
 */
using System;

namespace DALLETRA.LicenceFacilitator
{
	public interface ILicenceData
	{
		LicenceOption Options { get; }

		string Description { get; }

		string LicenceKey { get; }

		bool Redacted { get; }

		string HardwareId { get; set; }

		string ActivationKey { get; set; }

		string UserDisplayName { get; }

		byte[] ByteEncodedUserValidationName { get; }

		Guid? ClientId { get; }

		void Update();

		LicenceStatus Status { get; }

		DateTime? ExpiryDate { get; }

		int? DaysToExpiry { get; }

		ActivationOutcome Activate();

		void Invalidate();
	}
}

/*
 * Result codes that LicensingHelper.Activate reports for one activation attempt.
 */
namespace DALLETRA.LicenceFacilitator
{
	public enum ActivationResult
	{
		Ok = 0,
		AlreadyActivated,
		ActivationRejected,
		NoServerResponse,
		Unknown
	}
}

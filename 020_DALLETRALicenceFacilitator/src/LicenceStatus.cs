/*
 * Licence states. LicensingHelper.Update assigns all of them but Expiring, and Invalid is zero.
 */
namespace DALLETRA.LicenceFacilitator
{
	public enum LicenceStatus
	{
		Invalid = 0,
		PendingActivation,
		Activated,
		Expired,
		Expiring
	}
}

/*
 * Result codes returned when creating licence data from a licence key.
 */
namespace DALLETRA.LicenceFacilitator
{
	public enum LicenceDataResult
	{
		KeyIsValid,
		KeyIsNotValid,
		KeyExists
	}
}

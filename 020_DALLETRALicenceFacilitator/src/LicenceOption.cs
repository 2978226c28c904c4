using System;

namespace DALLETRA.LicenceFacilitator
{
	/// <summary>
	/// Bit flags. AllUserOptions is 14 and leaves out ThirdPartyExecution. ServerSideException lets a
	/// server run for any client; ServiceMonitorTransform permits the service monitor's transforms.
	/// </summary>
	[Flags]
	[Serializable]
	public enum LicenceOption
	{
		None = 0,
		ThirdPartyExecution = 1,
		ServerUsage = 2,
		BatchClientUsage = 4,
		EditorUsage = 8,
		AllUserOptions = ServerUsage | BatchClientUsage | EditorUsage,
		ServerSideException = 16,
		ServiceMonitorTransform = 32,
	}
}

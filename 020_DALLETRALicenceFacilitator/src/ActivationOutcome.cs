namespace DALLETRA.LicenceFacilitator
{
	/// <summary>
	/// Result of an activation attempt. Message carries the error text of an unclassified failure
	/// and is null otherwise.
	/// </summary>
	public sealed class ActivationOutcome
	{
		public ActivationOutcome(ActivationResult result, string message)
		{
			Result = result;
			Message = message;
		}

		public ActivationResult Result { get; private set; }

		public string Message { get; private set; }
	}
}

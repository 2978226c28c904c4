namespace DALLETRA.Configuration
{
	/// <summary>
	///   Used to validate the value of a metadata object.
	/// </summary>
	public interface IValidator
	{
		/// <summary>
		///   Determines whether the object is valid.
		/// </summary>
		/// <param name="value"> The object to validate. </param>
		/// <returns> True if the object is valid, false otherwise. </returns>
		bool IsValid(object value);
	}
}

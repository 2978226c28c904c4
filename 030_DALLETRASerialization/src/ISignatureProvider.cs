namespace DALLETRA.Serialization
{
	public interface ISignatureProvider
	{
		/// <summary>
		/// Perform analysis on the specified object graph and calculate a
		/// signature based on the types and values of the objects being
		/// referenced.
		/// </summary>
		/// <param name="graph">an object graph representing an object that
		/// needs a signature calculated</param>
		/// <returns>a version signature</returns>
		string GetSignature(object graph);
	}
}

using DALLETRA.Events;

namespace DALLETRA.Events
{
	/// <summary>
	/// A cascading check method that can determine whether or not a named process chain should be executed.
	/// </summary>
	public interface IDeterminant
	{
		/// <summary>Registers a cascading delegate function for creation of a cascading check event.</summary>
		/// <param name="function">A cascading delegate function for creation of a cascading check event.</param>
		/// <returns>The cascading delegate function for creation of a cascading check event.</returns>
		CascadingFunction<bool> Register(CascadingFunction<bool> function);
	}
}

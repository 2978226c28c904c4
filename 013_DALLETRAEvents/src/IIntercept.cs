namespace DALLETRA.Events
{
	/// <summary>
	/// A cascading action that allows a named process chain to be hijacked.
	/// </summary>
	public interface IIntercept
	{
		/// <summary>Registers a cascading delegate action with no extra parameters.</summary>
		/// <param name="action">A cascading delegate function with no extra parameters.</param>
		/// <returns>The cascading delegate action.</returns>
		CascadingAction Register(CascadingAction action);
		
		/// <summary>Registers a cascading delegate action with one extra parameter.</summary>
		/// <typeparam name="T">The type of the parameter.</typeparam>
		/// <param name="action">A cascading delegate function with one extra parameter.</param>
		/// <returns>The cascading delegate action.</returns>
		CascadingAction<T> Register<T>(CascadingAction<T> action);
		
		/// <summary>Registers a cascading delegate action with two extra parameters.</summary>
		/// <typeparam name="T1">The type of the first parameter.</typeparam>
		/// <typeparam name="T2">The type of the second parameter.</typeparam>
		/// <param name="action">A cascading delegate function with two extra parameters.</param>
		/// <returns>The cascading delegate action.</returns>
		CascadingAction<T1, T2> Register<T1, T2>(CascadingAction<T1, T2> action);
	}
}

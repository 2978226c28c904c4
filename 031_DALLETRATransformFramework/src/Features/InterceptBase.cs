using System;
using DALLETRA.Events;

namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// Provides a means of intercepting events to the specified target object.
	/// </summary>
	/// <typeparam name="T">The type of the target object
	/// to bind to the hook.</typeparam>
	[Serializable]
	public abstract class InterceptBase<T> : IIntercept
	{
		//
		// Construction.

		/// <summary>
		/// Initializes a new intercept instance.
		/// </summary>
		protected InterceptBase() { }

		//
		// IIntercept.

		/// <summary>
		/// Gets or sets the target object for this intercept.
		/// </summary>
		public virtual T Target { get; set; }

		/// <summary>
		/// Intercepts the reception of a Delegate with no data parameter.
		/// </summary>
		/// <param name="action">The Delegate handler to intercept.</param>
		/// <returns>The wrapped Delegate handler.</returns>
		public CascadingAction Register(CascadingAction action)
		{
			// The returned delegate routes calls through Receive1, which runs the original action;
			// subclasses must invoke the action or the handler is skipped.
			return new CascadingAction(Receive1, action);
		}

		/// <summary>
		/// Intercepts the reception of a Delegate with a single data parameter.
		/// </summary>
		/// <param name="action">The Delegate handler to intercept.</param>
		/// <returns>The wrapped Delegate handler.</returns>
		public CascadingAction<T1> Register<T1>(CascadingAction<T1> action)
		{
			// The type argument T1 is separate from the class parameter T, which is only the
			// target type.
			return new CascadingAction<T1>(this.Receive2, action);
		}

		/// <summary>
		/// Intercepts the reception of a Delegate with two data parameters.
		/// </summary>
		/// <param name="action">The Delegate handler to intercept.</param>
		/// <returns>The wrapped Delegate handler.</returns>
		public CascadingAction<T1, T2> Register<T1, T2>(CascadingAction<T1, T2> action)
		{
			// Two-parameter handlers are wrapped the same way, through Receive3.
			return new CascadingAction<T1, T2>(this.Receive3, action);
		}

		//
		// Members.

		/// <summary>
		/// Action to take when a delegate is called with no parameters.
		/// </summary>
		/// <param name="action">
		/// Client's delegate to perform at the end of any processing.
		/// </param>
		protected abstract void Receive1(CascadingAction action);

		/// <summary>
		/// Action to take when a delegate is called with one parameter.
		/// </summary>
		/// <param name="action">
		/// Client's delegate to perform at the end of any processing.
		/// </param>
		/// <param name="data">
		/// Data of the methods first parameter.
		/// </param>
		protected abstract void Receive2<T1>(CascadingAction<T1> action, T1 data);

		/// <summary>
		/// Action to take when a delegate is called with two parameters.
		/// </summary>
		/// <param name="action">
		/// Client's delegate to perform at the end of any processing.
		/// </param>
		/// <param name="data1">
		/// Data of the methods first parameter.
		/// </param>
		/// <param name="data2">
		/// Data of the methods second parameter.
		/// </param>
		protected abstract void Receive3<T1, T2>(CascadingAction<T1, T2> action, T1 data1, T2 data2);
	}
}

using System;
using System.Runtime.Serialization;
using DALLETRA.Common;

namespace DALLETRA.Events
{
	/// <summary>
	/// Holds a function that can cascade to another of the same kind
	/// if unable to handle the request.
	/// </summary>
	/// <typeparam name="TResult">The type of the result of the function.</typeparam>
	[Serializable]
	public class CascadingFunction<TResult>
	{
		/// <summary>
		/// OptionalField lets streams written without these fields still deserialize.
		/// </summary>
		[OptionalField]
		private DelegateInfo m_handlerInfo;
		
		[OptionalField]
		private DelegateInfo m_cascadingHandlerInfo;
		
		/// <summary>
		/// Constructor. For terminal cascading functions that cannot cascade any further.
		/// </summary>
		/// <param name="function">The inner-most function implementation.</param>
		public CascadingFunction(Func<TResult> function)
		{
			ArgumentValidator.CheckForNullReference(function, "function");
			
			Handler = function;
		}
		
		/// <summary>
		/// Constructor. For those cascading functions that can cascade to another one.
		/// </summary>
		/// <param name="function">The function to call.</param>
		/// <param name="cf">The cascading function to pass to the given function to cascade on. The cascading
		/// function maintains a link to this cf to allow further cascading.</param>
		public CascadingFunction(Func<CascadingFunction<TResult>, TResult> function, CascadingFunction<TResult> cf)
		{
			ArgumentValidator.CheckForNullReference(function, "function");
			ArgumentValidator.CheckForNullReference(cf, "cf");
			
			CascadingHandler = function;
			// Cascade is only set for a cascading link; a terminal link has a Handler and a null
			// Cascade.
			Cascade = cf;
		}
		
		/// <summary>
		/// If this is a non-cascading function, this contains the inner-most
		/// cascading function to be called. The Cascade member is null in this instance.
		/// </summary>
		protected Func<TResult> Handler{get;private set;}
		    
		/// <summary>
		/// If this is a cascading function, this holds the function to be called, but passes
		/// in the cascading function to which to cascade on. The Cascade member
		/// contains the next cascading function to use to continue populating the returned
		/// value.
		/// </summary>
		protected Func<CascadingFunction<TResult>,TResult> CascadingHandler{get;private set;}
		
		/// <summary>
		/// If this is a cascading function, this holds the next function to cascade to
		/// so that it can continue populating the returned result. However, if this member
		/// is null and the Handler member is not null, this is the terminal cascading
		/// function and no further cascading is possible, if it fails.
		/// </summary>
		public CascadingFunction<TResult> Cascade{get; private set;}
		
		/// <summary>
		/// Calls the function or cascading function to return the result.
		/// </summary>
		/// <returns>The function result.</returns>
		public virtual TResult Invoke()
		{
			var handler = Handler;
			if(handler == null)
				return CascadingHandler(Cascade);
			
			return handler();
		}

		[OnSerializing]
		void OnSerializing(StreamingContext context)
		{
			// Delegates are converted to DelegateInfo before writing so the formatter stores
			// method info, not the delegate objects.
			m_handlerInfo = DelegateInfo.GetInfo(Handler);
			m_cascadingHandlerInfo = DelegateInfo.GetInfo(CascadingHandler);
			
			// Nulling the delegates keeps them out of the stream; they are rebuilt once writing
			// ends.
			Handler = null;
			CascadingHandler = null;
		}
		
		[OnSerialized]
		void OnSerialized(StreamingContext context)
		{
			// The live object must work again after it has been serialized, so the delegates come
			// back from the info just captured.
			RecreateHandlers();
			
			// Resetting the info fields means stale info is never kept on a live object.
			m_handlerInfo = DelegateInfo.Default;
			m_cascadingHandlerInfo = DelegateInfo.Default;
		}
		
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			// After reading, the delegate properties start null, so both are rebuilt from the
			// stored info.
			RecreateHandlers();
		}
		
		void RecreateHandlers()
		{
			// Only null delegates are rebuilt, so a delegate that is set is never overwritten by
			// stored info.
			if(Handler == null)
				Handler = DelegateInfo.CreateDelegate<Func<TResult>>(m_handlerInfo);
			
			if(CascadingHandler == null)
				CascadingHandler = DelegateInfo.CreateDelegate<Func<CascadingFunction<TResult>,TResult>>(m_cascadingHandlerInfo);
		}
	}
	
	/// <summary>
	/// Holds a function that can cascade to another of the same kind
	/// if unable to handle the request.
	/// </summary>
	/// <typeparam name="T">The type of the function argument.</typeparam>
	/// <typeparam name="TResult">The type of the result of the function.</typeparam>
	[Serializable]
	public class CascadingFunction<T,TResult>
	{
		[OptionalField]
		private DelegateInfo m_handlerInfo;
		
		[OptionalField]
		private DelegateInfo m_cascadingHandlerInfo;
		
		/// <summary>
		/// Constructor. For terminal cascading functions that cannot cascade any further.
		/// </summary>
		/// <param name="function">The inner-most function implementation.</param>
		public CascadingFunction(Func<T,TResult> function)
		{
			ArgumentValidator.CheckForNullReference(function, "function");

			Handler = function;
		}
		
		/// <summary>
		/// Constructor. For those cascading functions that can cascade to another one.
		/// </summary>
		/// <param name="function">The function to call.</param>
		/// <param name="cf">The cascading function to pass to the given function to cascade on. The cascading
		/// function maintains a link to this cf to allow further cascading.</param>
		public CascadingFunction(Func<CascadingFunction<T,TResult>,T,TResult> function, CascadingFunction<T,TResult> cf)
		{
			ArgumentValidator.CheckForNullReference(function,"function");
			ArgumentValidator.CheckForNullReference(cf, "cf");
            
			CascadingHandler = function;
			Cascade = cf;
		}
		
		/// <summary>
		/// If this is a non-cascading function, this contains the inner-most
		/// cascading function to be called. The Cascade member is null in this instance.
		/// </summary>
		protected Func<T,TResult> Handler{get;private set;}
		    
		/// <summary>
		/// If this is a cascading function, this holds the function to be called, but passes
		/// in the cascading function to which to cascade on. The Cascade member
		/// contains the next cascading function to use to continue populating the returned
		/// value.
		/// </summary>
		protected Func<CascadingFunction<T,TResult>,T,TResult> CascadingHandler{get;private set;}
		
		/// <summary>
		/// If this is a cascading function, this holds the next function to cascade to
		/// so that it can continue populating the returned result. However, if this member
		/// is null and the Handler member is not null, this is the terminal cascading
		/// function and no further cascading is possible, if it fails.
		/// </summary>
		public CascadingFunction<T,TResult> Cascade{get; private set;}
		
		/// <summary>
		/// Calls the function or cascading function to return the result.
		/// </summary>
		/// <param name="t">Function argument.</param>
		/// <returns>The function result.</returns>
		public virtual TResult Invoke(T t)
		{
			// Same dispatch as the parameterless form, with the argument passed through unchanged
			// to whichever link answers.
			if(Handler == null)
				return CascadingHandler(Cascade, t);
			
			return Handler(t);
		}

		[OnSerializing]
		void OnSerializing(StreamingContext context)
		{
			m_handlerInfo = DelegateInfo.GetInfo(Handler);
			m_cascadingHandlerInfo = DelegateInfo.GetInfo(CascadingHandler);
			
			Handler = null;
			CascadingHandler = null;
		}
		
		[OnSerialized]
		void OnSerialized(StreamingContext context)
		{
			RecreateHandlers();
			
			m_handlerInfo = DelegateInfo.Default;
			m_cascadingHandlerInfo = DelegateInfo.Default;
		}
		
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			RecreateHandlers();
		}
		
		void RecreateHandlers()
		{
			if(Handler == null)
				Handler = DelegateInfo.CreateDelegate<Func<T,TResult>>(m_handlerInfo);
			
			if(CascadingHandler == null)
				CascadingHandler = DelegateInfo.CreateDelegate<Func<CascadingFunction<T,TResult>,T,TResult>>(m_cascadingHandlerInfo);
		}
	}

	/// <summary>
	/// Holds a function that can cascade to another of the same kind
	/// if unable to handle the request.
	/// </summary>
	/// <typeparam name="T1">The type of the first function argument.</typeparam>
	/// <typeparam name="T2">The type of the second function argument.</typeparam>
	/// <typeparam name="TResult">The type of the result of the function.</typeparam>
	[Serializable]
	public class CascadingFunction<T1,T2,TResult>
	{
		[OptionalField]
		private DelegateInfo m_handlerInfo;
		
		[OptionalField]
		private DelegateInfo m_cascadingHandlerInfo;
		
		/// <summary>
		/// Constructor. For terminal cascading functions that cannot cascade any further.
		/// </summary>
		/// <param name="function">The inner-most function implementation.</param>
		public CascadingFunction(Func<T1,T2,TResult> function)
		{
			ArgumentValidator.CheckForNullReference(function, "function");
			
			Handler = function;
		}
		
		/// <summary>
		/// Constructor. For those cascading functions that can cascade to another one.
		/// </summary>
		/// <param name="function">The function to call.</param>
		/// <param name="cf">The cascading function to pass to the given function to cascade on. The cascading
		/// function maintains a link to this cf to allow further cascading.</param>
		public CascadingFunction(Func<CascadingFunction<T1,T2,TResult>,T1,T2,TResult> function, CascadingFunction<T1,T2,TResult> cf)
		{
			ArgumentValidator.CheckForNullReference(function, "function");
			ArgumentValidator.CheckForNullReference(cf, "cf");
			
			CascadingHandler = function;
			Cascade = cf;
		}
		
		/// <summary>
		/// If this is a non-cascading function, this contains the inner-most
		/// cascading function to be called. The Cascade member is null in this instance.
		/// </summary>
		protected Func<T1,T2,TResult> Handler{get;private set;}
		    
		/// <summary>
		/// If this is a cascading function, this holds the function to be called, but passes
		/// in the cascading function to which to cascade on. The Cascade member
		/// contains the next cascading function to use to continue populating the returned
		/// value.
		/// </summary>
		protected Func<CascadingFunction<T1,T2,TResult>,T1,T2,TResult> CascadingHandler{get;private set;}
		
		/// <summary>
		/// If this is a cascading function, this holds the next function to cascade to
		/// so that it can continue populating the returned result. However, if this member
		/// is null and the Handler member is not null, this is the terminal cascading
		/// function and no further cascading is possible, if it fails.
		/// </summary>
		public CascadingFunction<T1,T2,TResult> Cascade{get; private set;}
		
		/// <summary>
		/// Calls the function or cascading function to return the result.
		/// </summary>
		/// <param name="t1">First function argument.</param>
		/// <param name="t2">Second function argument.</param>
		/// <returns>The function result.</returns>
		public virtual TResult Invoke(T1 t1, T2 t2)
		{
			// Same dispatch as the parameterless form, with both arguments passed through
			// unchanged.
			if(Handler == null)
				return CascadingHandler(Cascade, t1, t2);
			
			return Handler(t1, t2);
		}

		[OnSerializing]
		void OnSerializing(StreamingContext context)
		{
			m_handlerInfo = DelegateInfo.GetInfo(Handler);
			m_cascadingHandlerInfo = DelegateInfo.GetInfo(CascadingHandler);
			
			Handler = null;
			CascadingHandler = null;
		}
		
		[OnSerialized]
		void OnSerialized(StreamingContext context)
		{
			RecreateHandlers();
			
			m_handlerInfo = DelegateInfo.Default;
			m_cascadingHandlerInfo = DelegateInfo.Default;
		}

		        
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			RecreateHandlers();
		}
		
		void RecreateHandlers()
		{
			if(Handler == null)
				Handler = DelegateInfo.CreateDelegate<Func<T1,T2,TResult>>(m_handlerInfo);
			
			if(CascadingHandler == null)
				CascadingHandler = DelegateInfo.CreateDelegate<Func<CascadingFunction<T1,T2,TResult>,T1,T2,TResult>>(m_cascadingHandlerInfo);
		}
	}
}

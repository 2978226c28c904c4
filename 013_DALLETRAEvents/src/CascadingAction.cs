using System;
using System.Runtime.Serialization;
using DALLETRA.Common;

namespace DALLETRA.Events
{
	/// <summary>
	/// Holds an action that can cascade to another of the same kind, so that a chain of
	/// actions can intercept a call before it reaches the inner-most action.
	/// </summary>
	[Serializable]
	public class CascadingAction
	{
		/// <summary>
		/// OptionalField lets streams written without these fields still deserialize.
		/// </summary>
		[OptionalField]
		private DelegateInfo m_handlerInfo;
		
		[OptionalField]
		private DelegateInfo m_cascadingHandlerInfo;
		
		/// <summary>
		/// Constructor. For terminal cascading actions that cannot cascade any further.
		/// </summary>
		/// <param name="handler">The inner-most action implementation.</param>
		public CascadingAction(GenericEventHandler handler)
		{
			ArgumentValidator.CheckForNullReference(handler, "handler");
			
			Handler = handler;
		}
		
		/// <summary>
		/// Constructor. For those cascading actions that can cascade to another one.
		/// </summary>
		/// <param name="cascadingHandler">The action to call.</param>
		/// <param name="cascade">The cascading action to pass to the given action to cascade on.</param>
		public CascadingAction(GenericEventHandler<CascadingAction> cascadingHandler, CascadingAction cascade)
		{
			ArgumentValidator.CheckForNullReference(cascadingHandler, "cascadingHandler");
			ArgumentValidator.CheckForNullReference(cascade, "cascade");
			
			CascadingHandler = cascadingHandler;
			Cascade = cascade;
		}
		
		/// <summary>
		/// If this is a non-cascading action, this contains the inner-most
		/// action to be called. The Cascade member is null in this instance.
		/// </summary>
		protected GenericEventHandler Handler{get;private set;}
		
		/// <summary>
		/// If this is a cascading action, this holds the action to be called, which is passed
		/// the cascading action to cascade on.
		/// </summary>
		protected GenericEventHandler<CascadingAction> CascadingHandler{get;private set;}
		
		/// <summary>
		/// If this is a cascading action, this holds the next action to cascade to. If this
		/// member is null and the Handler member is not null, this is the terminal cascading
		/// action.
		/// </summary>
		public CascadingAction Cascade{get; private set;}
		
		/// <summary>
		/// Calls the action or the cascading action.
		/// </summary>
		public virtual void Invoke()
		{
			var handler = Handler;
			if(handler == null)
				CascadingHandler(Cascade);
			else
				handler();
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
				Handler = DelegateInfo.CreateDelegate<GenericEventHandler>(m_handlerInfo);
			
			if(CascadingHandler == null)
				CascadingHandler = DelegateInfo.CreateDelegate<GenericEventHandler<CascadingAction>>(m_cascadingHandlerInfo);
		}
	}
	
	/// <summary>
	/// Holds an action that can cascade to another of the same kind, so that a chain of
	/// actions can intercept a call before it reaches the inner-most action.
	/// </summary>
	/// <typeparam name="T">The type of the action argument.</typeparam>
	[Serializable]
	public class CascadingAction<T>
	{
		[OptionalField]
		private DelegateInfo m_handlerInfo;
		
		[OptionalField]
		private DelegateInfo m_cascadingHandlerInfo;
		
		/// <summary>
		/// Constructor. For terminal cascading actions that cannot cascade any further.
		/// </summary>
		/// <param name="handler">The inner-most action implementation.</param>
		public CascadingAction(GenericEventHandler<T> handler)
		{
			ArgumentValidator.CheckForNullReference(handler, "handler");
			
			Handler = handler;
		}
		
		/// <summary>
		/// Constructor. For those cascading actions that can cascade to another one.
		/// </summary>
		/// <param name="cascadingHandler">The action to call.</param>
		/// <param name="cascade">The cascading action to pass to the given action to cascade on.</param>
		public CascadingAction(GenericEventHandler<CascadingAction<T>,T> cascadingHandler, CascadingAction<T> cascade)
		{
			ArgumentValidator.CheckForNullReference(cascadingHandler, "cascadingHandler");
			ArgumentValidator.CheckForNullReference(cascade, "cascade");
			
			CascadingHandler = cascadingHandler;
			Cascade = cascade;
		}
		
		/// <summary>
		/// If this is a non-cascading action, this contains the inner-most
		/// action to be called. The Cascade member is null in this instance.
		/// </summary>
		protected GenericEventHandler<T> Handler{get;private set;}
		
		/// <summary>
		/// If this is a cascading action, this holds the action to be called, which is passed
		/// the cascading action to cascade on.
		/// </summary>
		protected GenericEventHandler<CascadingAction<T>,T> CascadingHandler{get;private set;}
		
		/// <summary>
		/// If this is a cascading action, this holds the next action to cascade to. If this
		/// member is null and the Handler member is not null, this is the terminal cascading
		/// action.
		/// </summary>
		public CascadingAction<T> Cascade{get; private set;}
		
		/// <summary>
		/// Calls the action or the cascading action.
		/// </summary>
		/// <param name="t">Action argument.</param>
		public virtual void Invoke(T t)
		{
			var handler = Handler;
			if(handler == null)
				CascadingHandler(Cascade, t);
			else
				handler(t);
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
				Handler = DelegateInfo.CreateDelegate<GenericEventHandler<T>>(m_handlerInfo);
			
			if(CascadingHandler == null)
				CascadingHandler = DelegateInfo.CreateDelegate<GenericEventHandler<CascadingAction<T>,T>>(m_cascadingHandlerInfo);
		}
	}
	
	/// <summary>
	/// Holds an action that can cascade to another of the same kind, so that a chain of
	/// actions can intercept a call before it reaches the inner-most action.
	/// </summary>
	/// <typeparam name="T1">The type of the first action argument.</typeparam>
	/// <typeparam name="T2">The type of the second action argument.</typeparam>
	[Serializable]
	public class CascadingAction<T1,T2>
	{
		[OptionalField]
		private DelegateInfo m_handlerInfo;
		
		[OptionalField]
		private DelegateInfo m_cascadingHandlerInfo;
		
		/// <summary>
		/// Constructor. For terminal cascading actions that cannot cascade any further.
		/// </summary>
		/// <param name="handler">The inner-most action implementation.</param>
		public CascadingAction(GenericEventHandler<T1,T2> handler)
		{
			ArgumentValidator.CheckForNullReference(handler, "handler");
			
			Handler = handler;
		}
		
		/// <summary>
		/// Constructor. For those cascading actions that can cascade to another one.
		/// </summary>
		/// <param name="cascadingHandler">The action to call.</param>
		/// <param name="cascade">The cascading action to pass to the given action to cascade on.</param>
		public CascadingAction(GenericEventHandler<CascadingAction<T1,T2>,T1,T2> cascadingHandler, CascadingAction<T1,T2> cascade)
		{
			ArgumentValidator.CheckForNullReference(cascadingHandler, "cascadingHandler");
			ArgumentValidator.CheckForNullReference(cascade, "cascade");
			
			CascadingHandler = cascadingHandler;
			Cascade = cascade;
		}
		
		/// <summary>
		/// If this is a non-cascading action, this contains the inner-most
		/// action to be called. The Cascade member is null in this instance.
		/// </summary>
		protected GenericEventHandler<T1,T2> Handler{get;private set;}
		
		/// <summary>
		/// If this is a cascading action, this holds the action to be called, which is passed
		/// the cascading action to cascade on.
		/// </summary>
		protected GenericEventHandler<CascadingAction<T1,T2>,T1,T2> CascadingHandler{get;private set;}
		
		/// <summary>
		/// If this is a cascading action, this holds the next action to cascade to. If this
		/// member is null and the Handler member is not null, this is the terminal cascading
		/// action.
		/// </summary>
		public CascadingAction<T1,T2> Cascade{get; private set;}
		
		/// <summary>
		/// Calls the action or the cascading action.
		/// </summary>
		/// <param name="t1">First action argument.</param>
		/// <param name="t2">Second action argument.</param>
		public virtual void Invoke(T1 t1, T2 t2)
		{
			var handler = Handler;
			if(handler == null)
				CascadingHandler(Cascade, t1, t2);
			else
				handler(t1, t2);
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
				Handler = DelegateInfo.CreateDelegate<GenericEventHandler<T1,T2>>(m_handlerInfo);
			
			if(CascadingHandler == null)
				CascadingHandler = DelegateInfo.CreateDelegate<GenericEventHandler<CascadingAction<T1,T2>,T1,T2>>(m_cascadingHandlerInfo);
		}
	}
}

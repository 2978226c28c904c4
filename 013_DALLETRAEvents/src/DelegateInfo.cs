namespace DALLETRA.Events
{
	using System;
	using System.Reflection;

	/// <summary>
	/// A serializable description of a delegate: the method and target of each entry of its
	/// invocation list. It stands in for a delegate while the object holding it is serialized.
	/// </summary>
	[Serializable]
	public struct DelegateInfo
	{
		private MethodInfo[] m_methods;
		private object[] m_targets;

		/// <summary>
		/// Describes no delegate; it recreates as null.
		/// </summary>
		public static readonly DelegateInfo Default = default(DelegateInfo);

		/// <summary>
		/// Gets the description of a delegate.
		/// </summary>
		/// <param name="del">The delegate to describe; null gives <see cref="Default"/>.</param>
		/// <returns>The description of the delegate.</returns>
		public static DelegateInfo GetInfo(Delegate del)
		{
			if(del == null)
				return Default;

			Delegate[] delegates = del.GetInvocationList();
			DelegateInfo info = new DelegateInfo();
			info.m_methods = new MethodInfo[delegates.Length];
			info.m_targets = new object[delegates.Length];

			for(int i = 0; i < delegates.Length; i++)
			{
				info.m_methods[i] = delegates[i].Method;
				info.m_targets[i] = delegates[i].Target;
			}

			return info;
		}

		/// <summary>
		/// Recreates a delegate from its description.
		/// </summary>
		/// <typeparam name="TDelegate">The delegate type to create.</typeparam>
		/// <param name="info">The description of the delegate.</param>
		/// <returns>The delegate, or null if the description holds none.</returns>
		public static TDelegate CreateDelegate<TDelegate>(DelegateInfo info) where TDelegate : class
		{
			if(info.m_methods == null)
				return null;

			Delegate result = null;
			for(int i = 0; i < info.m_methods.Length; i++)
				result = Delegate.Combine(result, Delegate.CreateDelegate(typeof(TDelegate), info.m_targets[i], info.m_methods[i]));

			return result as TDelegate;
		}
	}
}

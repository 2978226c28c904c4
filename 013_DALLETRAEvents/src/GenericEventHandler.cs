using System;

namespace DALLETRA.Events
{
	/// <summary>
	/// An event handler using a simple generic signature.
	/// </summary>
	[Serializable]
	public delegate void GenericEventHandler();

	/// <summary>
	/// An event handler using a <see cref="System.Type"/> generic signature.
	/// </summary>
	/// <typeparam name="T">This <see cref="System.Type"/> is the type of the argument to the event handler.</typeparam>
	[Serializable]
	public delegate void GenericEventHandler<T>(T t);

	/// <summary>
	/// An event handler using two <see cref="System.Type"/> generic signatures.
	/// </summary>
	/// <typeparam name="T">This <see cref="System.Type"/> is the first type of the arguments to the event handler.</typeparam>
	/// <typeparam name="U">This <see cref="System.Type"/> is the second type of the argument to the event handler.</typeparam>
	[Serializable]
	public delegate void GenericEventHandler<T, U>(T t, U u);

	/// <summary>
	/// An event handler using three <see cref="System.Type"/> generic signatures.
	/// </summary>
	/// <typeparam name="T">This <see cref="System.Type"/> is the first type of the arguments to the event handler.</typeparam>
	/// <typeparam name="U">This <see cref="System.Type"/> is the second type of the argument to the event handler.</typeparam>
	/// <typeparam name="V">This <see cref="System.Type"/> is the third type of the argument to the event handler.</typeparam>
	[Serializable]
	public delegate void GenericEventHandler<T, U, V>(T t, U u, V v);

	/// <summary>
	/// An event handler using four <see cref="System.Type"/> generic signatures.
	/// </summary>
	/// <typeparam name="T">This <see cref="System.Type"/> is the first type of the arguments to the event handler.</typeparam>
	/// <typeparam name="U">This <see cref="System.Type"/> is the second type of the argument to the event handler.</typeparam>
	/// <typeparam name="V">This <see cref="System.Type"/> is the third type of the argument to the event handler.</typeparam>
	/// <typeparam name="W">This <see cref="System.Type"/> is the fourth type of the argument to the event handler.</typeparam>
	[Serializable]
	public delegate void GenericEventHandler<T, U, V, W>(T t, U u, V v, W w);
}

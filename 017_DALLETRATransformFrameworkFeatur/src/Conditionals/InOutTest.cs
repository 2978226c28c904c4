using System;

using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Filters;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Conditionals
{
	/// <summary>
	/// Represents a test that sends out input when tested, with a separate
	/// output for each test result.
	/// </summary>
	[Serializable]
	[FeatureConnectorDescription("True", typeof(TextResources), "FCD_InOutTest_True")]
	[FeatureConnectorDescription("False", typeof(TextResources), "FCD_InOutTest_False")]
	public abstract class InOutTest<T, U> : TestBase<T, U>
	{
		#region AddDefaultSockets()

		/// <summary>
		/// Adds the default sockets for the component.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			// The "True" and "False" sockets are added before the base sockets, which fixes their
			// order among the sockets.
			AddSocket<T>("True");
			AddSocket<T>("False");
			base.AddDefaultSockets();
		}

		#endregion

		#region TrueSocket

		/// <summary>
		/// Gets the "True" socket.
		/// </summary>
		protected ISocket TrueSocket
		{
			get
			{
				if (m_trueSocket == null)
					m_trueSocket = GetSocketByName("True");
				return m_trueSocket;
			}
		}

		#endregion

		#region FalseSocket

		/// <summary>
		/// Gets the "False" socket.
		/// </summary>
		protected ISocket FalseSocket
		{
			get
			{
				if (m_falseSocket == null)
					m_falseSocket = GetSocketByName("False");
				return m_falseSocket;
			}
		}
		#endregion

		#region TriggerOutputs()

		/// <summary>
		/// Triggers the outputs.
		/// </summary>
		/// <param name="data">The data to output.</param>
		/// <param name="result">The test result.</param>
		protected void TriggerOutputs(T data, bool result)
		{
			// The data is sent out before the result, so a listener on the result socket runs
			// after the routed data has been delivered.
			ISocket socket = result ? TrueSocket : FalseSocket;
			TriggerSocket(socket, data);
			TriggerSocket(ResultSocket, result);
		}

		#endregion

		#region InOutTest() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		protected InOutTest() { }

		#endregion

		#region InOutTest() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		protected InOutTest(string name) : base(name) { }

		#endregion

		#region InOutTest() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <param name="filter">Optional; the filter that will be in use by default.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		protected InOutTest(string name, IFilter<U> filter) : base(name, filter) { }

		#endregion

		#region Data members

		[NonSerialized]
		private ISocket m_trueSocket;
		[NonSerialized]
		private ISocket m_falseSocket;
		#endregion
	}
}

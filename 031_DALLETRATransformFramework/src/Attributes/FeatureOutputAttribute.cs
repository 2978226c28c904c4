using System;

namespace DALLETRA.TransformFramework.Attributes
{
	/// <summary>
	/// This attribute supersedes the <see cref="FeatureConnectorAttribute"/> for output connections.
	/// </summary>
	/// <example>
	/// The following example meets the requirements of a Logic-capable event attribution:
	/// <code>
	/// [FeatureOutput("TestOutput1")]
	/// public event System.EventHandler ExampleOutput1;
	/// [FeatureOutput("TestOutput2", 1)]
	/// public event GenericEventHandler&lt;int> ExampleOutput2;
	/// [FeatureOutput("TestOutput3", 1, "m_member")]
	/// public event GenericEventHandler&lt;string> ExampleOutput3;
	/// </code>
	/// </example>
	[AttributeUsage(AttributeTargets.Event, Inherited = true, AllowMultiple = false)]
	[Serializable]
	public class FeatureOutputAttribute : FeatureConnectorAttribute
	{
		/// <summary>
		/// Defaults to 0 when the one-argument constructor is used.
		/// </summary>
		private byte m_delegateParameterIndex;
		private string m_memberName = String.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="FeatureOutputAttribute"/> class.
		/// </summary>
		/// <param name="connectionName">The Connection Name of the output event.</param>
		public FeatureOutputAttribute(string connectionName)
			: base(connectionName)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FeatureOutputAttribute"/> class.
		/// </summary>
		/// <param name="connectionName">The Connection Name of the output event.</param>
		/// <param name="delegateParameterIndex">The index of delegate parameter to connect to.</param>
		public FeatureOutputAttribute(string connectionName, byte delegateParameterIndex)
			: base(connectionName)
		{
			// A byte limits the index to 0–255; the setter is private, so the value is fixed at
			// construction.
			DelegateParameterIndex = delegateParameterIndex;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FeatureOutputAttribute"/> class.
		/// </summary>
		/// <param name="connectionName">The Connection Name of the output event.</param>
		/// <param name="delegateParameterIndex">The index of delegate parameter to connect to.</param>
		/// <param name="memberName">Name of the member.</param>
		public FeatureOutputAttribute(string connectionName, byte delegateParameterIndex, string memberName)
			: base(connectionName)
		{
			// Both values are set after the base constructor has assigned the connection name.
			DelegateParameterIndex = delegateParameterIndex;
			MemberName = memberName;
		}

		/// <summary>
		/// Gets the index of the delegate parameter to connect to.
		/// </summary>
		/// <remarks>This value is used to determine how the event will be raised.</remarks>
		public byte DelegateParameterIndex
		{
			get { return m_delegateParameterIndex; }
			private set { m_delegateParameterIndex = value; }
		}

		/// <summary>
		/// Gets the name of the member - the name of the member to evaluate when raising the output
		/// event.
		/// </summary>
		/// <remarks>If multiple properties/fields within the delegate parameter are required, this
		/// value can be used to define a particular value among subsequent evaluations (i.e. firstly
		/// this attribute then any number of <see cref="MemberName"/>.<see cref="MemberName"/>.etc</remarks>
		public string MemberName
		{
			get { return m_memberName; }
			// Null becomes empty and whitespace is trimmed, so callers can test for an empty
			// string instead of null.
			private set { m_memberName = (value ?? String.Empty).Trim(); }
		}
	}
}

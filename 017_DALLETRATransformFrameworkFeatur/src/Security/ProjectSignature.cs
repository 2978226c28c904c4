using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Security
{
	/// <summary>
	/// Represents a component that outputs a signature of its containing project
	/// on request via the <c>Get</c> plug.
	/// </summary>
	[Feature(UserFacing = true, TemplateNameKey = "Template_ProjectSignature", DescriptionKey = "Description_ProjectSignature", ResourceType=typeof(TextResources))]
	[FeatureCategory(typeof(TextResources), "Category_Security")]
	[FeatureConnectorDescription("Get", typeof(TextResources), "FCD_ProjectSignature_Get")]
	[FeatureConnectorDescription("Out", typeof(TextResources), "FCD_ProjectSignature_Out")]
	[Serializable]
	public sealed class ProjectSignature : ConnectorHost, IActiveFeature
	{
		#region AddDefaultPlugs()

		/// <summary>
		/// Adds the default plugs for this component.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			// The base plugs are registered before "Get" is added.
			base.AddDefaultPlugs();
			AddPlug("Get", GetSignature);
		}

		#endregion

		#region AddDefaultSockets()

		/// <summary>
		/// Adds the default sockets for this component.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<string>("Out");
		}

		#endregion

		#region OutSocket

		/// <summary>
		/// Gets this component's "Out" socket.
		/// </summary>
		private ISocket OutSocket
		{
			get
			{
				// The lookup is cached. The field is not serialized, so after deserialization it
				// is looked up again on first use.
				if (m_outSocket == null)
					m_outSocket = GetSocketByName("Out");
				return m_outSocket;
			}
		}

		#endregion

		#region PrepareForExecution()

		/// <summary>
		/// Prepares the component for execution.
		/// </summary>
		public void PrepareForExecution()
		{
			// The signature is computed once per execution, not on every request. Until this runs,
			// or after it has been cleared by serialization, "Get" sends out null.
			m_signature = CreateSignature();
		}

		#endregion

		#region IsRunning

		/// <summary>
		/// Indicates whether the feature is running.
		/// </summary>
		/// <value>
		/// <c>true</c> if the feature is currently running;
		/// otherwise <c>false</c>.
		/// </value>
		[Browsable(false)]
		public bool IsRunning
		{
			get { return m_isRunning; }
			set { m_isRunning = value; }
		}

		#endregion

		#region OnSerializing()

		/// <summary>
		/// Clears the signature to minimise the serialized size of the component.
		/// </summary>
		/// <param name="context">The context to which the component is serialized.</param>
		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			// The signature is only preserved when the component is cloned or moved
			// between AppDomains. Otherwise clear it to minimise the size of the
			// serialized representation.
			if ((context.State & (StreamingContextStates.Remoting | StreamingContextStates.Clone)) == 0)
				m_signature = null;
		}

		#endregion

		#region CreateSignature()

		/// <summary>
		/// Creates the signature to send out.
		/// </summary>
		/// <returns>
		/// The signature of the containing project, or <c>null</c> if there is none.
		/// </returns>
		private string CreateSignature()
		{
			IProject project = Feature.FindInFeatureHierarchy<IProject>(this);
			// With no containing project, a null signature is sent out.
			return project == null ? null : project.GetSignature();
		}

		#endregion

		#region GetSignature()

		/// <summary>
		/// Sends out the signature.
		/// </summary>
		private void GetSignature()
		{
			// The cached value is sent out, so any change to the project after preparation is not
			// reflected.
			TriggerSocket(OutSocket, m_signature);
		}

		#endregion

		#region ProjectSignature() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		public ProjectSignature()
		{
		}

		#endregion

		#region ProjectSignature() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		public ProjectSignature(string name) : base(name)
		{
		}

		#endregion

		#region Data members

		[NonSerialized]
		private ISocket m_outSocket;
		[NonSerialized]
		private bool m_isRunning;
		private string m_signature;

		#endregion
	}
}

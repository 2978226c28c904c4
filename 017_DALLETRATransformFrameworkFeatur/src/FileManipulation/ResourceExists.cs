using System;

using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
	/// <summary>
	/// Represents a filesystem resource existence test.
	/// </summary>
	[FeatureCategory(typeof(TextResources), "Category_FileManipulation")]
	[Serializable]
	[FeatureConnectorDescription("Test", typeof(TextResources), "FCD_ResourceExists_Test")]
	[FeatureConnectorDescription("Exists", typeof(TextResources), "FCD_ResourceExists_Exists")]
	[FeatureConnectorDescription("DoesNotExist", typeof(TextResources), "FCD_ResourceExists_DoesNotExist")]
	public abstract class ResourceExists : ConnectorHost
	{
		#region Exists()

		/// <summary>
		/// Returns a bool indicating whether the resource exists.
		/// </summary>
		/// <param name="path">The resource path to test.</param>
		/// <returns>
		/// <c>true</c> if the resource exists;
		/// otherwise <c>false</c>.
		/// </returns>
		protected abstract bool Exists(string path);

		#endregion

		#region AddDefaultPlugs()

		/// <summary>
		/// Adds the default plugs for the component.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			// The base plugs are registered first, and "Test" takes the path to check.
			base.AddDefaultPlugs();
			AddPlug<string>("Test", TestExists);
		}

		#endregion

		#region AddDefaultSockets()

		/// <summary>
		/// Adds the default sockets for this component.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<string>("Exists");
			AddSocket<string>("DoesNotExist");
		}

		#endregion

		#region ExistsSocket

		/// <summary>
		/// Gets this component's "Exists" socket.
		/// </summary>
		protected ISocket ExistsSocket
		{
			get
			{
				// The lookup is cached lazily. The field is not serialized, so it is looked up
				// again after deserialization.
				if (m_existsSocket == null)
					m_existsSocket = GetSocketByName("Exists");
				return m_existsSocket;
			}
		}

		#endregion

		#region DoesNotExistSocket

		/// <summary>
		/// Gets this component's "DoesNotExist" socket.
		/// </summary>
		protected ISocket DoesNotExistSocket
		{
			get
			{
				if (m_doesNotExistSocket == null)
					m_doesNotExistSocket = GetSocketByName("DoesNotExist");
				return m_doesNotExistSocket;
			}
		}

		#endregion

		#region TestExists()

		/// <summary>
		/// Tests the specified path to see whether is exists.
		/// </summary>
		/// <param name="path">The resource path to test for existence.</param>
		protected virtual void TestExists(string path)
		{
			// The path itself is forwarded on the chosen socket, so later components receive the
			// same string that was tested.
			ISocket socket = Exists(path) ? ExistsSocket : DoesNotExistSocket;
			TriggerSocket(socket, path);
		}

		#endregion

		#region ResourceExists() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		protected ResourceExists() { }

		#endregion

		#region ResourceExists() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		protected ResourceExists(string name) : base(name) { }

		#endregion

		#region Data members

		[NonSerialized]
		private ISocket m_existsSocket;
		[NonSerialized]
		private ISocket m_doesNotExistSocket;

		#endregion
	}
}

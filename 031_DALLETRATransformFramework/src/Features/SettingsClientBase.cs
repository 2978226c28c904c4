using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// Provides a base class for features that query a settings store (see
	/// <see cref="SettingsStoreBase{T,K,V}"/>): requests leave through the Request socket and the
	/// store's replies arrive at the Setting plug.
	/// </summary>
	/// <typeparam name="T">The type for the "token" that identifies a request.</typeparam>
	/// <typeparam name="K">The type for the key that identifies the setting.</typeparam>
	/// <typeparam name="V">The type for the value of the setting.</typeparam>
	[FeatureConnectorDescription("Request", typeof(TextResources), "FCD_SettingsClientBase_Request")]
	[FeatureConnectorDescription("Setting", typeof(TextResources), "FCD_SettingsClientBase_Setting")]
	[GenericParameter("V", typeof(TextResources), "GPD_SettingsClientBase_V")]
	[GenericParameter("K", typeof(TextResources), "GPD_SettingsClientBase_K")]
	[GenericParameter("T", typeof(TextResources), "GPD_SettingsClientBase_T")]
	[Serializable]
	public abstract class SettingsClientBase<T, K, V> : ConnectorHost
	{
		[NonSerialized]
		private ISocket m_requestSocket;

		protected SettingsClientBase() : base() { }

		protected SettingsClientBase(string name) : base(name) { }

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();

			AddSocket<TokenisedDatum<T, K, V>>("Request");
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();

			AddPlug<TokenisedDatum<T, K, V>>("Setting", ReceiveSetting);
		}

		/// <summary>
		/// Gets the socket through which requests are sent to the store.
		/// </summary>
		protected ISocket RequestSocket
		{
			get
			{
				// Looked up lazily, since the field is not serialised.
				if (m_requestSocket == null)
				{
					m_requestSocket = this.GetSocketByName("Request");
				}

				return m_requestSocket;
			}
		}

		/// <summary>
		/// Receives a reply from the store.
		/// </summary>
		/// <param name="tokenisedDatum">The reply, carrying the token of the request.</param>
		protected abstract void ReceiveSetting(TokenisedDatum<T, K, V> tokenisedDatum);
	}
}

using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// Provides a base class for features that encapsulate "key/value" stores.
	/// </summary>
	/// <typeparam name="T">The type for the "token" that identifies a request.</typeparam>
	/// <typeparam name="K">The type for the key that identifies the setting.</typeparam>
	/// <typeparam name="V">The type for the value of the setting.</typeparam>
	[FeatureConnectorDescription("Request", typeof(TextResources), "FCD_SettingsStoreBase_Request")]
	[GenericParameter("V", typeof(TextResources), "GPD_SettingsStoreBase_V")]
	[GenericParameter("K", typeof(TextResources), "GPD_SettingsStoreBase_K")]
	[GenericParameter("T", typeof(TextResources), "GPD_SettingsStoreBase_T")]
	[FeatureConnectorDescription("Setting", typeof(TextResources), "FCD_SettingsStoreBase_Setting")]
	[Serializable]
	public abstract class SettingsStoreBase<T, K, V> : ConnectorHost
	{
		//
		// Fields

		[NonSerialized]
		private ISocket m_settingSocket;

		//
		// Initialization.

		/// <summary>
		/// Initializes the features settings store instance.
		/// </summary>
		/// <remarks>
		/// Sub-classes to keep the auto-generated name.
		/// </remarks>
		protected SettingsStoreBase() : base() { }
		
		/// <summary>
		/// Initializes the features settings store instance.
		/// </summary>
		/// <param name="name">
		/// The name of the instance. The actual name
		/// is per the parent namespace rules.
		/// </param>
		protected SettingsStoreBase(string name) : base(name) { }

		//
		// IGraphComponent.

		/// <summary>
		/// Add the default sockets defined for this instance.
		/// </summary>
		/// <remarks>
		/// This instance will have the following sockets defined:
		/// Setting:  delivers
		/// <see cref="TokenisedDatum{T,K,V}"/>
		/// messages to connected plugs in reply to <c>Request</c>.
		/// </remarks>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();

			// The base sockets are added first; the "Setting" name must match the lookup in
			// SettingSocket.
			AddSocket<TokenisedDatum<T, K, V>>("Setting");
		}

		/// <summary>
		/// Add the default plugs defined for this instance.
		/// </summary>
		/// <remarks>
		/// This instance will have the following IPlugs defined: Request:  handles
		/// <see cref="TokenisedDatum{T,K,V}"/>
		/// messages directed towards it.
		/// </remarks>
		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			
			// The plug name "Request" matches the connector description attribute; incoming data
			// is routed to ReceiveRequest.
			AddPlug<TokenisedDatum<T, K, V>>("Request", ReceiveRequest);
		}

		//
		// Members.

		/// <summary>
		/// Gets the socket for sending settings from the store.
		/// </summary>
		protected ISocket SettingSocket
		{
			get
			{
				// The socket is cached lazily because the field is non-serialized and is null
				// again after deserialization.
				if (m_settingSocket == null)
				{
					m_settingSocket = this.GetSocketByName("Setting");
				}

				return m_settingSocket;
			}
		}

		/// <summary>
		/// Gets the value for the specified key.
		/// </summary>
		/// <param name="key">The key to lookup.</param>
		/// <param name="value">The looked up value.</param>
		/// <returns><b>true</b> if the value was found; otherwise <b>false</b>.</returns>
		protected abstract bool GetValue(K key, out V value);

		/// <summary>
		/// Receives a request for our tokenised values and delivers the appropriate
		/// answer via the Setting connector.
		/// </summary>
		/// <param name="td">
		/// Tokenised datum. Requests are posted against this which includes the key
		/// to look-up.
		/// </param>
		/// <remarks>
		/// When the key is not found, the value of the request is cleared before
		/// it is sent back.
		/// </remarks>
		protected virtual void ReceiveRequest(TokenisedDatum<T, K, V> td)
		{
			V value;

			// The same datum is changed in place and returned, so the requester's token is echoed
			// unchanged alongside the answer.
			if (GetValue(td.Datum.Key, out value))
			{
				td.Datum.Value = value;
			}
			else
			{
				// A missing key clears the value rather than leaving whatever the requester sent,
				// so stale data is never returned as found.
				td.Datum.ClearValue();
			}

			// A reply is always sent, including on a miss, so requesters always get a response.
			TriggerSocket(this.SettingSocket, td);
		}
	}
}

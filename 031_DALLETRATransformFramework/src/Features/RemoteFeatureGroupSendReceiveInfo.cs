/*
 * Names a connector and optionally carries a byte payload for it; HasData records which
 * constructor was used, so it is true even when the payload given is null. The connector name must
 * not be null.
 */
using System;

using DALLETRA.Common;

namespace DALLETRA.TransformFramework.Features
{
	[Serializable]
	public sealed class RemoteFeatureGroupSendReceiveInfo
	{
		private string m_connectorName;

		public RemoteFeatureGroupSendReceiveInfo(string connectorName)
		{
			ConnectorName = connectorName;
			HasData = false;
		}

		public RemoteFeatureGroupSendReceiveInfo(string connectorName, byte[] data)
		{
			ConnectorName = connectorName;
			Data = data;
			HasData = true;
		}

		public string ConnectorName
		{
			get
			{
				return m_connectorName;
			}

			private set
			{
				ArgumentValidator.CheckForNullReference(value, "value");

				m_connectorName = value;
			}
		}

		public bool HasData { get; private set; }

		public byte[] Data { get; private set; }
	}
}

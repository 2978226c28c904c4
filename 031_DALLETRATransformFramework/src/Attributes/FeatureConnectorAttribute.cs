using System;
using DALLETRA.Common;

namespace DALLETRA.TransformFramework.Attributes
{
	/// <summary>
	/// Represents an attribute that identifies a feature's connector.
	/// </summary>
	[Serializable]
	public abstract class FeatureConnectorAttribute : Attribute
	{
		private string m_connectorName;

		private int m_index;

		public FeatureConnectorAttribute(string connectorName)
		{
			ConnectorName = connectorName;
		}

		public string ConnectorName
		{
			get { return m_connectorName; }
			private set
			{
				// A null name is stored as an empty string, and surrounding whitespace is removed.
				value = (value ?? String.Empty).Trim();

				m_connectorName = value;
			}
		}

		/// <summary>
		/// Gets/sets the connector's associated index.
		/// </summary>
		/// <value>The connector's associated index.</value>
		public int Index
		{
			get { return m_index; }
			set { m_index = value; }
		}
	}
}

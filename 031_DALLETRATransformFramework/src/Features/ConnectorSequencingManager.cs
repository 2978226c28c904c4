/*
 * Remembers the order in which connectors were registered and uses it to place a connector among
 * its siblings. Serializing must be called with the connectors to keep before the object is
 * serialized; their order is saved as compact indices and restored after deserialization.
 */
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Server;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System;

namespace DALLETRA.TransformFramework.Features
{
	[Serializable]
	internal sealed class ConnectorSequencingManager
	{
		[NonSerialized]
		private int m_index = 0;
		[NonSerialized]
		private Dictionary<IConnector, int> m_registeredConnectors = new Dictionary<IConnector, int>();

		private Dictionary<IConnector, int> m_serializedRegisteredConnectors;

		public void Register(IConnector connector)
		{
			if (!m_registeredConnectors.ContainsKey(connector))
			{
				m_registeredConnectors[connector] = m_index++;
			}
		}

		/// <summary>
		/// Counts the siblings registered before the target, which gives its insertion position:
		/// target 5 with siblings 7, 2, 3 sorts them to 2, 3, 7 and returns 2. An unregistered
		/// connector makes GetIndex throw.
		/// </summary>
		public int GetTargetIndex(IConnector target, IConnector[] siblings)
		{
			var index = GetIndex(target);
			var sortedSiblingIndices = siblings
				.Select(c => GetIndex(c))
				.OrderBy(i => i)
				.ToArray();

			int siblingIndex = 0;
			for (; siblingIndex < sortedSiblingIndices.Length && index > sortedSiblingIndices[siblingIndex]; siblingIndex++)
			{
			}

			return siblingIndex;
		}

		private int GetIndex(IConnector connector)
		{
			int index;
			if (!m_registeredConnectors.TryGetValue(connector, out index))
			{
				throw new InvalidOperationException("The supplied IConnector has not been registered");
			}
			return index;
		}

		public void Serializing(IConnector[] retainedConnectors)
		{
			var presentConnectorsOrdered = retainedConnectors
				.Intersect(m_registeredConnectors.Keys)
				.Select(c => new { Connector = c, Index = m_registeredConnectors[c] })
				.OrderBy(p => p.Index);
			// Intersect yields distinct registered connectors, so any unregistered or repeated
			// retained connector makes the counts differ.
			if (presentConnectorsOrdered.Count() != retainedConnectors.Length)
			{
				throw new InvalidOperationException("The connectors to be retained must all be registered");
			}

			var index = 0;
			m_serializedRegisteredConnectors = new Dictionary<IConnector, int>();
			foreach (var entry in presentConnectorsOrdered)
			{
				// Renumbers from 0 in registration order, so indices 4, 9, 12 become 0, 1, 2.
				m_serializedRegisteredConnectors[entry.Connector] = index++;
			}
		}

		[OnSerialized]
		private void DiscardSerializedState(StreamingContext context)
		{
			m_serializedRegisteredConnectors = null;
		}

		[OnDeserialized]
		private void OnDeserialization(StreamingContext context)
		{
			if (m_serializedRegisteredConnectors != null)
			{
				// Lets the dictionary rebuild its entries before they are copied.
				m_serializedRegisteredConnectors.OnDeserialization(this);
				m_registeredConnectors = new Dictionary<IConnector, int>(m_serializedRegisteredConnectors);
				// New registrations continue after the restored indices.
				m_index = m_registeredConnectors.Count;
			}
		}
	}
}

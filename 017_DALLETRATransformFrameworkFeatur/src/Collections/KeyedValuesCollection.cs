/*
 * Stores key/value pairs per instance. The "Set" plug writes a pair and "Clear" empties the
 * dictionary. "Get" looks up one key and sends its value out of "Value", or sends the key itself
 * out of "KeyNotKnown" when the key is absent. "GetAll" sends a snapshot array of every pair out
 * of "Items". The dictionary is created lazily under SyncLock and is NonSerialized, so stored
 * pairs do not survive serialization. Each access locks the dictionary object, and sockets are
 * triggered only after that lock is released.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
    /// <summary>
    /// Set key/value pairs for later retrieval by other features...
    /// </summary>
	[FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey="Template_KeyedValuesCollection", DescriptionKey="Description_KeyedValuesCollection", TagKeys = new[] { "Tags_Dictionary" })]
	[FeatureCategory(typeof(TextResources), "Category_Collections")]
	[GenericParameter("TKey", typeof(TextResources), "GPD_KeyedValuesCollection_TKey")]
	[GenericParameter("TValue", typeof(TextResources), "GPD_KeyedValuesCollection_TValue")]
	[FeatureConnectorDescription("Get", typeof(TextResources), "FCD_KeyedValuesCollection_Get")]
	[FeatureConnectorDescription("GetAll", typeof(TextResources), "FCD_KeyedValuesCollection_GetAll")]
	[FeatureConnectorDescription("Set", typeof(TextResources), "FCD_KeyedValuesCollection_Set")]
	[FeatureConnectorDescription("Clear", typeof(TextResources), "FCD_KeyedValuesCollection_Clear")]
	[FeatureConnectorDescription("Value", typeof(TextResources), "FCD_KeyedValuesCollection_Value")]
	[FeatureConnectorDescription("KeyNotKnown", typeof(TextResources), "FCD_KeyedValuesCollection_KeyNotKnown")]
	[FeatureConnectorDescription("Items", typeof(TextResources), "FCD_KeyedValuesCollection_Items")]
	[Serializable]
	public class KeyedValuesCollection<TKey, TValue> : ConnectorHost
	{
		// Volatile, so the unlocked null check in GetDictionary sees a fully assigned dictionary
		// reference.
		[NonSerialized]
		private volatile Dictionary<TKey, TValue> m_dictionary;
		[NonSerialized]
		private ISocket m_valueSocket;
		[NonSerialized]
		private ISocket m_keyNotKnownSocket;
		[NonSerialized]
		private ISocket m_itemsSocket;

		public KeyedValuesCollection()
		{
		}

		public KeyedValuesCollection(string name)
			:
			base(name)
		{
		}

		private Dictionary<TKey, TValue> GetDictionary()
		{
			if (m_dictionary == null)
			{
				lock (SyncLock)
				{
					// The second check inside the lock stops two racing threads from each creating
					// a dictionary and losing the other's writes.
					if (m_dictionary == null)
					{
						m_dictionary = new Dictionary<TKey, TValue>();
					}
				}
			}

			return m_dictionary;
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			this.AddPlug<TKey>("Get", Get);
			this.AddPlug("GetAll", GetAll);
			this.AddPlug<KeyValuePair<TKey, TValue>>("Set", Set);
			this.AddPlug("Clear", Clear);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			this.AddSocket<TValue>("Value");
			this.AddSocket<TKey>("KeyNotKnown");
			this.AddSocket<KeyValuePair<TKey, TValue>[]>("Items");
		}

		protected ISocket ValueSocket
		{
			get { return m_valueSocket ?? (m_valueSocket = GetSocketByName("Value")); }
		}

		protected ISocket KeyNotKnownSocket
		{
			get { return m_keyNotKnownSocket ?? (m_keyNotKnownSocket = GetSocketByName("KeyNotKnown")); }
		}

		protected ISocket ItemsSocket
		{
			get { return m_itemsSocket ?? (m_itemsSocket = GetSocketByName("Items")); }
		}

		protected virtual void Get(TKey key)
		{
			bool found;
			TValue value;
			
			Dictionary<TKey, TValue> dictionary = GetDictionary();
			lock (dictionary)
			{
				// Only the lookup runs under the lock, and found/value carry the result out to the
				// socket calls.
				found = dictionary.TryGetValue(key, out value);
			}

			// Exactly one socket fires for each Get. After Set (a, 1), Get a sends 1 out of
			// "Value", while Get b sends b out of "KeyNotKnown".
			if (found)
			{
				TriggerSocket<TValue>(ValueSocket, value);
				return;
			}

			TriggerSocket<TKey>(KeyNotKnownSocket, key);
		}

		protected virtual void GetAll()
		{
			KeyValuePair<TKey, TValue>[] values;
			Dictionary<TKey, TValue> dictionary = GetDictionary();
			lock (dictionary)
			{
				// ToArray copies the pairs under the lock. Their order follows Dictionary
				// enumeration, which is not a documented order.
				values = dictionary.ToArray();
			}

			TriggerSocket<KeyValuePair<TKey, TValue>[]>(ItemsSocket, values);
		}

		protected virtual void Set(KeyValuePair<TKey, TValue> data)
		{
			// When TKey is a value type this comparison is always false, so only reference or
			// nullable keys can reach the null-key message.
			if (data.Key == null)
			{
				Throw(TextResources.ErrMsg_NullKeysNotAllowed, true);
			}

			Dictionary<TKey, TValue> dictionary = GetDictionary();
			lock (dictionary)
			{
				// The indexer overwrites an existing key instead of failing. Set (a, 1) followed
				// by Set (a, 2) leaves a mapped to 2.
				dictionary[data.Key] = data.Value;
			}
		}

		protected virtual void Clear()
		{
			Dictionary<TKey, TValue> dictionary = GetDictionary();
			lock (dictionary)
			{
				// Clears the contents but keeps the same dictionary instance, so later calls lock
				// and fill the same object.
				dictionary.Clear();
			}
		}
	}
}

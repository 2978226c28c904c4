using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// Serves as the generic base type for allowing settings to be queried.
    /// </summary>
    /// <typeparam name="K">The way in which a setting is identified.</typeparam>
    /// <typeparam name="V">The type of the value associated with a setting.</typeparam>
    /// <seealso cref="SettingsClientBase{TToken,TKey,TValue}"/>
    [Serializable()]
    public abstract class SettingsClient<K, V> : SettingsClientBase<Guid, K, V>
    {
        /// <summary>
        /// Tracks one request: each requested key gets its own token, and the order completes once
        /// every token has had a reply.
        /// </summary>
        private class SettingsOrder
        {
            private Dictionary<Guid, TokenisedDatum<Guid, K, V>> m_tokenisedDatums = new Dictionary<Guid, TokenisedDatum<Guid, K, V>>();
            private Dictionary<Guid, object> m_returnedSettings = new Dictionary<Guid, object>();
            private GenericEventHandler<Datum<K, V>[]> m_receiver;

            public SettingsOrder(SettingsClient<K, V> settingsClient, GenericEventHandler<Datum<K, V>[]> receiver, params K[] settingKeys)
            {
                this.OrderId = Guid.NewGuid();
                this.Receiver = receiver;

                this.CreateTokenisedDatums(settingsClient, settingKeys);
            }

            public Guid OrderId
            {
                get;
                private set;
            }

            public GenericEventHandler<Datum<K, V>[]> Receiver
            {
                get
                {
                    return m_receiver;
                }

                private set
                {
                    ArgumentValidator.CheckForNullReference(value, "value");
                    m_receiver = value;
                }
            }

            private void CreateTokenisedDatums(SettingsClient<K, V> settingsClient, K[] keys)
            {
                // An empty key list is rejected, because such an order would be complete at once
                // yet never be answered.
                if(keys.Length == 0)
                {
                    throw new ArgumentException("At least one setting key must be supplied");
                }

                foreach(K key in keys)
                {
                    K mapping = settingsClient.GetKeyMapping(key);
                    Datum<K, V> datum = new Datum<K, V>(key);
                    var aliasedDatum = new AliasedKeyDatum<K, V>(mapping, datum);

                    Guid guid = Guid.NewGuid();

                    // Tokens are fresh per key, so duplicate keys become separate entries, each of
                    // which must be answered.
                    m_tokenisedDatums[guid] = new TokenisedDatum<Guid, K, V>(guid, aliasedDatum);
                }
            }

            public void Update(TokenisedDatum<Guid, K, V> tokenisedDatum)
            {
                // Replies with unknown tokens are ignored; repeated replies for one token count
                // once towards completion.
                if(tokenisedDatum != null && m_tokenisedDatums.ContainsKey(tokenisedDatum.Token))
                {
                    m_returnedSettings[tokenisedDatum.Token] = null;
                    m_tokenisedDatums[tokenisedDatum.Token] = tokenisedDatum;
                }
            }

            public bool Complete
            {
                get
                {
                    // Compares counts only; valid because m_returnedSettings holds only tokens
                    // already present in m_tokenisedDatums.
                    return m_returnedSettings.Count == m_tokenisedDatums.Count;
                }
            }

            internal TokenisedDatum<Guid, K, V>[] GetTokenisedDatums()
            {
                return m_tokenisedDatums.Values.Select(tokenisedDatum => tokenisedDatum).ToArray();
            }

            public Datum<K, V>[] GetSettings()
            {
                return m_tokenisedDatums.Values
                    .Select(tokenisedDatum => tokenisedDatum.Datum)
                    .Cast<AliasedKeyDatum<K, V>>()
                    .Select(aliasedKeyDatum => aliasedKeyDatum.Datum)
                    .Cast<Datum<K, V>>()
                    .ToArray();
            }
        }

        /// <summary>
        /// Pending orders are not serialised and are created lazily by GetOrdersDictionary after
        /// deserialisation.
        /// </summary>
        [NonSerialized]
        private Dictionary<Guid, SettingsOrder> m_orders;

        private Dictionary<K, K> m_nativeKeyMappings = new Dictionary<K, K>();

        /// <summary>
        /// Initialises a new instance with default parameters.
        /// </summary>
        protected SettingsClient()
        {
        }

        /// <summary>
        /// Initialises a new instance with the given input parameters.
        /// </summary>
        /// <param name="name">The name.</param>
        protected SettingsClient(string name)
            : base(name)
        {
        }

        /// <inheritdoc />
        protected override void ReceiveSetting(TokenisedDatum<Guid, K, V> tokenisedDatum)
        {
            // Accepts only replies addressed to this client; the inner datum then carries the
            // order id as its token.
            if(tokenisedDatum.Token == this.Token)
            {
                var reflectivelyTokenisedDatum = tokenisedDatum.Datum as TokenisedDatum<Guid, K, V>;

                if(reflectivelyTokenisedDatum != null)
                {
                    this.UpdateOrder(reflectivelyTokenisedDatum);
                }
            }
        }

        private void UpdateOrder(TokenisedDatum<Guid, K, V> tokenisedDatum)
        {
            SettingsOrder order = this.GetOrder(tokenisedDatum.Token);

            if(order != null)
            {
                // The innermost datum is the per-key tokenised datum whose token matches an entry
                // in the order.
                TokenisedDatum<Guid, K, V> valueTokenisedDatum = tokenisedDatum.Datum as TokenisedDatum<Guid, K, V>;

                order.Update(valueTokenisedDatum);

                if(order.Complete)
                {
                    // The order is removed even if the receiver throws, so a failing receiver is
                    // not invoked again for it.
                    try
                    {
                        order.Receiver(order.GetSettings());
                    }
                    finally
                    {
                        this.RemoveOrder(order);
                    }
                }
            }
        }

        private Dictionary<Guid, SettingsOrder> GetOrdersDictionary()
        {
            // Created without a lock, so the first concurrent callers could each create a
            // dictionary.
            return m_orders ?? (m_orders = new Dictionary<Guid, SettingsOrder>());
        }

        private SettingsOrder GetOrder(Guid guid)
        {
            var ordersDictionary = this.GetOrdersDictionary();

            SettingsOrder value;

            lock(base.SyncLock)
            {
                return (ordersDictionary.TryGetValue(guid, out value) ? value : null);
            }
        }

        private void RemoveOrder(SettingsOrder order)
        {
            var ordersDictionary = this.GetOrdersDictionary();

            lock(base.SyncLock)
            {
                ordersDictionary.Remove(order.OrderId);
            }
        }

        /// <summary>
        /// Performs the <see cref="Datum{TKey,TValue}"/>-based logic required to request certain settings.
        /// </summary>
        /// <param name="receiver">A delegate to be invoked as receipts on the <paramref name="settingKeys"/> settings are made.</param>
        /// <param name="settingKeys">The settings being queried.</param>
        /// <returns><see langword="true"/>, if one or more features will report settings back; <see langword="false"/>, otherwise.</returns>
        protected bool RequestSettings(GenericEventHandler<Datum<K, V>[]> receiver, params K[] settingKeys)
        {
            // The order is registered before dispatch so that a reply arriving during dispatch can
            // find it.
            var order = new SettingsOrder(this, receiver, settingKeys);

            var ordersDictionary = this.GetOrdersDictionary();

            lock(base.SyncLock)
            {
                ordersDictionary[order.OrderId] = order;
            }

            return this.DispatchOrder(order);
        }

        private bool DispatchOrder(SettingsOrder order)
        {
            var socket = this.RequestSocket;
            // With no connected plugs nothing is sent, and the order stays registered without ever
            // completing.
            bool anyConnected = socket.GetPlugs().Any();

            if(anyConnected)
            {
                foreach(TokenisedDatum<Guid, K, V> tokenisedDatum in order.GetTokenisedDatums())
                {
                    // Wrapped twice: the outer token names this client, the middle one the order,
                    // the inner one the key.
                    var reflectivelyTokenisedDatum = new TokenisedDatum<Guid, K, V>(order.OrderId, tokenisedDatum);

                    var wrappedReflectivelyTokenisedDatum = new TokenisedDatum<Guid, K, V>(this.Token, reflectivelyTokenisedDatum);

                    this.TriggerSocket(socket, wrappedReflectivelyTokenisedDatum);
                }
            }

            return anyConnected;
        }

        /// <summary>
        /// Gets the settings keys provided by this client.
        /// </summary>
        protected virtual K[] NativeKeys
        {
            get
            {
                return new K[0];
            }
        }

        /// <summary>
        /// Maps a native setting to thereafter be provided by a different <paramref name="alias"/> value.
        /// </summary>
        /// <param name="nativeKey">The original setting key.</param>
        /// <param name="alias">The key by which the <paramref name="nativeKey"/> is provided.</param>
        public void MapKey(K nativeKey, K alias)
        {
            lock(base.SyncLock)
            {
                // Only keys listed in NativeKeys can be aliased; others are ignored silently.
                if(this.NativeKeys.Contains(nativeKey))
                {
                    m_nativeKeyMappings[nativeKey] = alias;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating how the specified setting is to be known.
        /// </summary>
        /// <param name="nativeKey">The native identifier for the setting.</param>
        /// <returns>The defined alias, or the native identifier if no alias is defined.</returns>
        public K GetKeyMapping(K nativeKey)
        {
            lock(base.SyncLock)
            {
                if(m_nativeKeyMappings.ContainsKey(nativeKey))
                {
                    return m_nativeKeyMappings[nativeKey];
                }
            }

            return nativeKey;
        }
    }
}

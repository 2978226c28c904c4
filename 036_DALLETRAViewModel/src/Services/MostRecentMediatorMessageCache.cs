/*
 * Keeps the latest mediator message for each registered key so that callers can read it later.
 * Register<T> creates a receiver that subscribes a handler for the key at once, and each message
 * overwrites the stored object. GetMostRecentMessage looks up the receiver under a lock and
 * reports whether anything has arrived. Clear, which also runs on discard, unsubscribes every
 * handler and forgets all keys.
 */
using System;
using System.Collections.Generic;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;


namespace DALLETRA.ViewModel.Services
{
    [ExportService(MEFedMVVM.ViewModelLocator.ServiceType.Both, typeof(IMostRecentMessageCache))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class MostRecentMediatorMessageCache : Discardable, IMostRecentMessageCache
    {
        /// <summary>
        /// A non-generic base lets a single dictionary hold receivers for different message types.
        /// </summary>
        private abstract class Receiver
        {
            protected Receiver(string key, IMediator mediator)
            {
                this.Mediator = mediator;
                this.Key = key;
            }

            public abstract void Deregister();

            protected IMediator Mediator
            {
                get;
                private set;
            }

            public string Key
            {
                get;
                private set;
            }

            public object Object
            {
                get;
                protected set;
            }

            public bool MessageReceived
            {
                get;
                protected set;
            }
        }

        private sealed class Receiver<T> : Receiver
        {
            public Receiver(string key, IMediator mediator)
                : base(key, mediator)
            {
                // Subscription happens in the constructor, so messages sent before Register<T> is
                // called are not captured.
                this.Mediator.RegisterHandler<T>(key, ReceiveMessage);
            }

            public void ReceiveMessage(T obj)
            {
                this.Object = obj;
                this.MessageReceived = true;
            }

            public override void Deregister()
            {
                this.Mediator.UnregisterHandler<T>(this.Key, ReceiveMessage);
            }
        }

        private IMediator m_mediator;

        private readonly Dictionary<string, Receiver> m_cache = new Dictionary<string, Receiver>();

        [ImportingConstructor]
        public MostRecentMediatorMessageCache(IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            m_mediator = mediator;
        }

        public void Register<T>(string key)
        {
            lock (m_cache)
            {
                // A second Register for the same key is ignored, even with a different T. The
                // first receiver stays, and its object is later cast to whatever T the reader
                // requests.
                if (!m_cache.ContainsKey(key))
                {
                    m_cache[key] = new Receiver<T>(key, m_mediator);
                }
            }
        }
        
        public bool GetMostRecentMessage<T>(string key, out T message)
        {
            Receiver box;

            lock (m_cache)
            {
                if (!m_cache.TryGetValue(key, out box))
                {
                    throw new InvalidOperationException("The supplied key has not been registered");
                }
            }

            // Before any message has arrived, this returns false and sets message to default(T).
            bool result = box.MessageReceived;
            message = result ? (T)box.Object : default(T);
            return result;
        }

        public void Clear()
        {
            lock (m_cache)
            {
                // Each receiver removes its own handler, with the type it registered, before the
                // dictionary is emptied.
                foreach (Receiver cm in m_cache.Values)
                {
                    cm.Deregister();
                }

                m_cache.Clear();
            }
        }

        protected override void OnDiscarding()
        {
            Clear();
        }
    }
}

using System;
using System.Collections.Generic;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// Gathers the handlers of one owner, registers them with the mediator together, and removes
    /// them all again on Clear.
    /// </summary>
    public sealed class MediatorRegistrar
    {
        public MediatorRegistrar(IMediator mediator)
        {
            if (mediator == null)
                throw new ArgumentNullException("mediator");
            m_mediator = mediator;
        }

        /// <summary>
        /// Handlers added after Register are registered at once.
        /// </summary>
        public void Add<T>(string key, Action<T> handler)
        {
            Action register = () => m_mediator.RegisterHandler(key, handler);
            Action unregister = () => m_mediator.UnregisterHandler(key, handler);
            m_entries.Add(new KeyValuePair<Action, Action>(register, unregister));
            if (m_registered)
            {
                register();
            }
        }

        public void Register()
        {
            if (m_registered)
                return;
            m_registered = true;
            foreach (var entry in m_entries)
            {
                entry.Key();
            }
        }

        /// <summary>
        /// Unregisters every handler and forgets them.
        /// </summary>
        public void Clear()
        {
            if (m_registered)
            {
                foreach (var entry in m_entries)
                {
                    entry.Value();
                }
            }
            m_entries.Clear();
            m_registered = false;
        }

        private readonly IMediator m_mediator;
        private readonly List<KeyValuePair<Action, Action>> m_entries = new List<KeyValuePair<Action, Action>>();
        private bool m_registered;
    }
}

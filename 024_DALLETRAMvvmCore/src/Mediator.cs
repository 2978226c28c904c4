using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// The one mediator of the program, exported for every view model and service that imports
    /// IMediator. Messages are delivered at once, on the sending thread, to the handlers registered
    /// under the key at the moment of sending, in the order they were registered.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IMediator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class Mediator : IMediator
    {
        /// <summary>
        /// The handler as registered (used to find it again) and a call that casts the message to
        /// the handler's type.
        /// </summary>
        private sealed class Registration
        {
            public Registration(Delegate handler, Action<object> invoke)
            {
                Handler = handler;
                Invoke = invoke;
            }

            public Delegate Handler { get; private set; }
            public Action<object> Invoke { get; private set; }
        }

        public Mediator()
        {
        }

        public void RegisterHandler<T>(string key, Action<T> handler)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (handler == null)
                throw new ArgumentNullException("handler");

            lock (m_registrations)
            {
                List<Registration> list;
                if (!m_registrations.TryGetValue(key, out list))
                {
                    list = new List<Registration>();
                    m_registrations[key] = list;
                }
                list.Add(new Registration(handler, message => handler((T)message)));
            }
        }

        /// <summary>
        /// Removes one registration of an equal handler (same method and target) under the key.
        /// </summary>
        public void UnregisterHandler<T>(string key, Action<T> handler)
        {
            if (key == null || handler == null)
                return;

            lock (m_registrations)
            {
                List<Registration> list;
                if (m_registrations.TryGetValue(key, out list))
                {
                    int index = list.FindIndex(r => r.Handler.Equals(handler));
                    if (index >= 0)
                    {
                        list.RemoveAt(index);
                        if (list.Count == 0)
                        {
                            m_registrations.Remove(key);
                        }
                    }
                }
            }
        }

        public void NotifyColleagues<T>(string key, T message)
        {
            NotifyColleagues(key, (object)message);
        }

        /// <summary>
        /// Handlers registered or removed while the message is delivered take effect from the next
        /// message. A message that does not fit a handler's type throws InvalidCastException.
        /// </summary>
        public void NotifyColleagues(string key, object message)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            Registration[] registrations;
            lock (m_registrations)
            {
                List<Registration> list;
                if (!m_registrations.TryGetValue(key, out list))
                {
                    return;
                }
                registrations = list.ToArray();
            }

            foreach (var registration in registrations)
            {
                registration.Invoke(message);
            }
        }

        private readonly Dictionary<string, List<Registration>> m_registrations = new Dictionary<string, List<Registration>>();
    }
}

using System;

namespace DALLETRA.MvvmCore.Contracts
{
    /// <summary>
    /// Passes messages between colleagues that do not know each other. A message is sent under a
    /// key, and every handler registered under that key receives it.
    /// </summary>
    public interface IMediator
    {
        void RegisterHandler<T>(string key, Action<T> handler);
        void UnregisterHandler<T>(string key, Action<T> handler);
        void NotifyColleagues<T>(string key, T message);
        /// <summary>
        /// Sends a message whose type is not known at the call, such as a plain null.
        /// </summary>
        void NotifyColleagues(string key, object message);
    }
}

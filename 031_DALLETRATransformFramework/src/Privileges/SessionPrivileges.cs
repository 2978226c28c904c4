using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DALLETRA.Common;

namespace DALLETRA.TransformFramework.Privileges
{
    /// <summary>
    /// A class that holds a bunch of related IPrivilege objects so that IFeature
    /// objects as well as the dispatcher can gain easy access to them. The intention
    /// with these is to have the framework control for example the amount of times
    /// an IFeature tries to correct an error or fetch data until it gives up and
    /// finished.
    /// </summary>
    [Serializable]
    public sealed class SessionPrivileges : SyncCoordinator
    {
        /// <summary>
        /// Handlers are not serialized, so a deserialized instance starts with no SessionTimedOut
        /// subscribers.
        /// </summary>
        [NonSerialized]
        private EventHandler m_sessionTimedOut;
        private AlertPrivilege m_sessionLifetime;
        private RequestPrivilege m_projectErrorIterations;

        /// <summary>
        /// Raised when the session time is over.
        /// </summary>
        public event EventHandler SessionTimedOut
        {
            // Delegates are immutable, so Combine builds a new one. The loop retries until no
            // other thread replaced the field between the read and the CompareExchange, which
            // keeps concurrent subscriptions from being lost.
            add
            {
                EventHandler prevHandler;
                EventHandler newHandler;
                do
                {
                    prevHandler = this.m_sessionTimedOut;
                    newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
                } while (Interlocked.CompareExchange(ref this.m_sessionTimedOut, newHandler, prevHandler) != prevHandler);
            }
            remove
            {
                EventHandler prevHandler;
                EventHandler newHandler;
                do
                {
                    prevHandler = this.m_sessionTimedOut;
                    newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                } while (Interlocked.CompareExchange(ref this.m_sessionTimedOut, newHandler, prevHandler) != prevHandler);
            }
        }

        public SessionPrivileges()
        {
        }


        public void SetSessionLifetime(AlertPrivilege privilege)
        {
            // Unsubscribing from the old privilege first keeps it from raising timeouts after it
            // has been replaced. Passing null leaves no lifetime and no subscription.
            lock (SyncLock)
            {
                UnsubscribeSessionLifetimeExpired();
                m_sessionLifetime = privilege;
                SubscribeSessionLifetimeExpired();
            }
        }


        private void SubscribeSessionLifetimeExpired()
        {
            SessionLifetimeEventRegistration(false);
        }

        private void UnsubscribeSessionLifetimeExpired()
        {
            SessionLifetimeEventRegistration(true);
        }

        /// <summary>
        /// A null lifetime makes both registration directions a no-op.
        /// </summary>
        private void SessionLifetimeEventRegistration(bool deregister)
        {
            if (m_sessionLifetime != null)
            {
                if (deregister)
                    m_sessionLifetime.Expired -= m_sessionLifetime_Expired;
                else
                    m_sessionLifetime.Expired += m_sessionLifetime_Expired;
            }
        }

        /// <summary>
        /// Runs on whichever thread raises Expired, and its subscribers run synchronously on that
        /// thread.
        /// </summary>
        void m_sessionLifetime_Expired(object sender, EventArgs e)
        {
            OnSessionTimedOut(EventArgs.Empty);
        }
        
        private void OnSessionTimedOut(EventArgs e)
        {
            // Copying the field to a local means a concurrent removal between the null check and
            // the call cannot leave a null delegate to invoke.
            var handler = this.m_sessionTimedOut;
            if (handler != null)
                handler(this, e);
        }




        public void SetProjectErrorIterations(RequestPrivilege privilege)
        {
            // Null is allowed; error iteration requests then return DenyAndTerminate.
            m_projectErrorIterations = privilege;
        }

        public PrivilegeRequestResult RequestErrorIterationPrivilege()
        {
            return RequestIterationPrivilege(m_projectErrorIterations);
        }


        /// <summary>
        /// Requests an iteration privilege from the given privilege.
        /// </summary>
        /// <returns>The result of the request, or DenyAndTerminate if no privilege is set.</returns>
        private PrivilegeRequestResult RequestIterationPrivilege(RequestPrivilege privilege)
        {
            // The lock serializes requests from all callers against one privilege.
            lock (SyncLock)
            {
                if (privilege != null)
                    return privilege.Request();
                else
                    return PrivilegeRequestResult.DenyAndTerminate;
            }
        }

    }
}

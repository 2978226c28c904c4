/*
 * Tracks a screening flag that is driven by a mediator message whose key each subclass supplies.
 * The constructor registers SetIsScreening for that key. Incoming values update IsScreening and
 * raise IsScreeningChanged only when the value differs, and discarding unregisters the same
 * handler.
 */
using System;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Filters;
using DALLETRA.Extensions;

namespace DALLETRA.ViewModel.Services
{
    abstract class MediatorScreeningBehaviorMonitor : Discardable, IScreeningBehaviorMonitor
    {
        IMediator m_mediator;

        protected abstract string MediatorMessageKey
        {
            get;
        }

        protected MediatorScreeningBehaviorMonitor(IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            m_mediator = mediator;
            // MediatorMessageKey is read during base construction, so overrides must return it
            // without relying on state set in the subclass constructor; the same key is read again
            // in OnDiscarding.
            mediator.RegisterHandler<bool>(MediatorMessageKey, SetIsScreening);
        }

        private void SetIsScreening(bool isScreening)
        {
            if (IsScreening != isScreening)
            {
                IsScreening = isScreening;
                // Copying the delegate first means a subscriber removed between the null check and
                // the call cannot cause a null invocation.
                var handler = IsScreeningChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public bool IsScreening
        {
            get;
            private set;
        }

        public event EventHandler IsScreeningChanged;

        protected override void OnDiscarding()
        {
            m_mediator.UnregisterHandler<bool>(MediatorMessageKey, SetIsScreening);
        }
    }
}

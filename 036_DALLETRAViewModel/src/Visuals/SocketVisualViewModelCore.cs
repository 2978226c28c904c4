/*
 * Shared logic behind a socket's visual. It listens to the socket's Connected, Disconnected and
 * Parameterised events and turns them into mediator messages handled inside UiSynchroniser. When
 * the socket is interruptible, it also tracks breakpoint status and blocking state from mediator
 * broadcasts, reporting changes through the owning ISocketVisualViewModel. OnDiscarding undoes the
 * constructor's subscriptions and handler registrations, so the two must stay in step.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Common;

namespace DALLETRA.ViewModel.Visuals
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Visual VM has high coupling")]
    internal class SocketVisualViewModelCore : Discardable, IKeyedEventSubscriber<SocketEvent>
    {
        private ISocketVisualViewModel m_viewModel;
        private IBatchManager m_manager;
        private IMediator m_mediator;
        private InterruptBehaviourStatus m_status;
        private Boolean m_isBlocking;

        public SocketVisualViewModelCore(ISocketVisualViewModel viewModel, IBatchManager manager, IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(viewModel, "viewModel");
            ArgumentValidator.CheckForNullReference(manager, "manager");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            m_viewModel = viewModel;
            m_manager = manager;
            m_mediator = mediator;

            var socket = viewModel.Socket;
            Subscribe(socket);

            var interruptible = socket as IInterruptible;
            if (interruptible != null)
            {
                // The status is read once up front, so a breakpoint that already exists shows
                // before any message arrives.
                UpdateBreakpointStatus(interruptible);

                // These messages are broadcast for every interruptible, so each handler compares
                // its argument with this socket before acting.
                mediator.RegisterHandler<IInterruptible>("BreakpointSet", SetBreakpoint);
                mediator.RegisterHandler<IInterruptible>("BreakpointBehaviourChanged", SetBreakpoint);
                mediator.RegisterHandler<IInterruptible>("BreakpointCleared", ClearBreakpoint);
                
                mediator.RegisterHandler<IInterruptible>("InterruptibleBlocking", SetBlockingInterruptible);
                mediator.RegisterHandler<IInterruptible>("InterruptibleNotBlocking", ClearBlockingInterruptible);

                mediator.RegisterHandler<Boolean>("ProjectRunning", SetProjectRunning);
            }
        }

        internal ISocket Socket
        {
            get { return m_viewModel.Socket; }
        }

        #region Subscription management

        /// <summary>
        /// The same list drives both Subscribe and Unsubscribe, so an event added here is
        /// subscribed and later unsubscribed alike.
        /// </summary>
        private static readonly SocketEvent[] s_relevantEvents = { SocketEvent.Connected, SocketEvent.Disconnected, SocketEvent.Parameterised };

        private void Subscribe(ISocket socket)
        {
            foreach (var eventKey in s_relevantEvents)
            {
                socket.Subscribe(eventKey, this);
            }
        }

        private void Unsubscribe(ISocket socket)
        {
            foreach (var eventKey in s_relevantEvents)
            {
                socket.Unsubscribe(eventKey, this);
            }
        }

        #endregion

        #region OnEvent

        public void OnEvent(Object sender, KeyedEventArgs<SocketEvent> args)
        {
            // All handling is passed to UiSynchroniser.Synchronise as one action, so the
            // connection message, the refresh and the batch request are issued together.
            UiSynchroniser.Synchronise(() =>
            {
                SocketEventArgs socketArgs = args.InnerEventArgs as SocketEventArgs;

                // Parameterised matches no case, so it sends no connection message. It still
                // triggers the connection-manager refresh and the reentrant-path request below.
                switch (args.Key)
                {
                    case SocketEvent.Connected:
                        // The pair combines the plug and connection number from the event
                        // arguments with this core's own socket.
                        m_mediator.NotifyColleagues("ConnectionCreated", CreateConnectorPair(socketArgs));
                        break;
                    case SocketEvent.Disconnected:
                        m_mediator.NotifyColleagues("ConnectionDeleted", CreateConnectorPair(socketArgs));
                        break;
                }

                m_mediator.NotifyColleagues<Object>("BatchRefreshConnectionManager", null);
                // Reentrant paths are not evaluated immediately; the request is handed to the
                // batch manager to run as a post-batch operation.
                m_manager.PerformUniquePostBatchOperation(RequestReentrantPathEvaluation);
            });
        }

        private void RequestReentrantPathEvaluation()
        {
            m_mediator.NotifyColleagues<Object>("EvaluateReentrantPaths", null);
        }

        private ConnectorPair CreateConnectorPair(SocketEventArgs args)
        {
            return new ConnectorPair
            {
                Plug = args.Plug,
                Socket = this.Socket,
                ConnectionNumber = args.ConnectionNumber
            };
        }

        #endregion

        #region Breakpoints

        private void SetBreakpoint(IInterruptible interruptible)
        {
            // Reference comparison, so only messages about this view model's own socket change its
            // status.
            if (interruptible == Socket)
            {
                UpdateBreakpointStatus(interruptible);
            }
        }

        private void ClearBreakpoint(IInterruptible interruptible)
        {
            if (interruptible == Socket)
            {
                UpdateBreakpointStatus(interruptible);
            }
        }

        private void UpdateBreakpointStatus(IInterruptible interruptible)
        {
            // The status comes from InterruptBehaviourHelper for set, changed and cleared
            // breakpoints alike, so one method serves all three messages.
            BreakpointStatus = InterruptBehaviourHelper.GetStatus(interruptible);
        }

        public InterruptBehaviourStatus BreakpointStatus
        {
            get { return m_status; }
            private set
            {
                // The view model is told only when the value actually changes, so repeated
                // messages with the same status raise nothing.
                if (m_status != value)
                {
                    m_status = value;
                    m_viewModel.BreakpointStatusPropertyChanged();
                }
            }
        }

        #endregion

        #region Blocking

        private void SetBlockingInterruptible(IInterruptible interruptible)
        {
            if (interruptible == Socket)
            {
                IsBlocking = true;
            }
        }

        private void ClearBlockingInterruptible(IInterruptible interruptible)
        {
            if (interruptible == Socket)
            {
                IsBlocking = false;
            }
        }

        private void SetProjectRunning(Boolean isRunning)
        {
            // A stopped project clears blocking on every socket that receives the message; a start
            // leaves the current state alone.
            if (!isRunning)
            {
                IsBlocking = false;
            }
        }

        public Boolean IsBlocking
        {
            get { return m_isBlocking; }
            private set
            {
                if (m_isBlocking != value)
                {
                    m_isBlocking = value;
                    m_viewModel.IsBlockingPropertyChanged();
                }
            }
        }

        #endregion

        protected override void OnDiscarding()
        {
            // Unsubscribes using the same event list as Subscribe. Handlers are unregistered only
            // when the socket is interruptible, matching the condition used in the constructor.
            Unsubscribe(Socket);

            var interruptible = Socket as IInterruptible;

            if (interruptible != null)
            {
                m_mediator.UnregisterHandler<IInterruptible>("BreakpointSet", SetBreakpoint);
                m_mediator.UnregisterHandler<IInterruptible>("BreakpointBehaviourChanged", SetBreakpoint);
                m_mediator.UnregisterHandler<IInterruptible>("BreakpointCleared", ClearBreakpoint);

                m_mediator.UnregisterHandler<IInterruptible>("InterruptibleBlocking", SetBlockingInterruptible);
                m_mediator.UnregisterHandler<IInterruptible>("InterruptibleNotBlocking", ClearBlockingInterruptible);

                m_mediator.UnregisterHandler<Boolean>("ProjectRunning", SetProjectRunning);
            }
        }
    }
}

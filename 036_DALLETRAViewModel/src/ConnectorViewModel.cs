namespace DALLETRA.ViewModel
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Input;
    using Cinch;
    using DALLETRA.Events;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Visuals;

    /// <summary>
    /// Represents a type-safe component-wrapper for the Connector type allowing
    /// it to bound to appropriate view model - view pairs.
    /// </summary>
    internal class ConnectorViewModel : 
        ConnectorViewModelBase,
        IKeyedEventSubscriber<ConnectorEvent>,
        IKeyedEventSubscriber<FeatureEvent>
    {
        /// <summary>
        /// Represents an action to perform when the state of the associated
        /// connector changes.
        /// </summary>
        private readonly Action<ConnectorViewModel> m_stateChangedAction;

        /// <summary>
        /// The host feature of the subject where raised ConnectorEvents
        /// need to be monitored.
        /// </summary>
        private readonly IFeature m_host;

        /// <summary>
        /// The backing store for the sequence property.
        /// </summary>
        private int m_sequence;

        /// <summary>
        /// The backing store for the image-name property.
        /// </summary>
        private string m_imageName;

        /// <summary>
        /// Initializes a new instance of the ConnectorViewModel class with the
        /// provided subject and update-action.
        /// </summary>
        /// <param name="subject">The connector represented by this instance.</param>
        /// <param name="other">The connector for which connections need to be made.</param>
        /// <param name="stateChangedAction">An action to peform when subject ConnectorEvents are received.</param>
        public ConnectorViewModel(IConnector subject, IConnector other, Action<ConnectorViewModel> stateChangedAction)
            : base(subject)
        {
            // Initialise the other connector and create the image name
            SetOtherConnector(other);

            // Store the action to perform on the subject's state changing
            m_stateChangedAction = stateChangedAction;

            // Cache the subject's host
            m_host = subject.Host;

            // Subscribe for certain subject events
            Subscribe();

            // Create command for item action handling
            PerformItemActionOnDoubleClickCommand =
                new SimpleCommand<object, EventToCommandArgs>(ExecutePerformItemActionOnDoubleClickCommand);
        }

        /// <summary>
        /// Sets the destination connector of the current connections which is used
        /// to assist with possible switch-substitution by the associated side-pane brush
        /// provider.
        /// </summary>
        /// <param name="other">The other end of the connector.</param>
        internal void SetOtherConnector(IConnector other)
        {
            // Ensure that the image name is correct
            m_imageName = GetImageName(Subject, other);
            // ImageName has no setter, so its change notification has to be raised here. The
            // constructor also calls this, before any subscription is made.
            OnPropertyChanged(() => ImageName);
        }

        /// <summary>
        /// Subscribes for the events required of this type.
        /// </summary>
        private void Subscribe()
        {
            // Subscribe for certain events regarding this connector
            Subject.Subscribe(ConnectorEvent.StateChanged, this);
            // A connector may have no host. In that case only the connector's own state events are
            // observed.
            if (m_host != null)
            {
                // A change in the host feature's transform state runs the same state-changed
                // action as a change in the connector itself.
                m_host.Subscribe(FeatureEvent.TransformStateChanged, this);
            }
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        private void Unsubscribe()
        {
            // Unsubscribe for certain events regarding this connector
            Subject.Unsubscribe(ConnectorEvent.StateChanged, this);
            // Uses the host cached at construction, so the unsubscription reaches the same host
            // that was subscribed, even if Subject.Host has changed since.
            if (m_host != null)
            {
                m_host.Unsubscribe(FeatureEvent.TransformStateChanged, this);
            }
        }

        /// <summary>
        /// Gets the name of the item represented by the subject connector.
        /// </summary>
        public override string Name
        {
            get { return ConnectionManagerViewModel.GetCombinedName(Subject); }
        }

        /// <summary>
        /// Called when the associated connector has undergone a change in its state.
        /// </summary>
        private void OnStateChanged()
        {
            // Run the action
            m_stateChangedAction(this);
        }

        /// <summary>
        /// Gets or sets an integer value representing the sequence of the item represented
        /// by this instance.
        /// </summary>
        public int Sequence
        {
            get
            {
                return m_sequence;
            }

            set
            {
                // Call the base implementation, sending notifications
                SetProperty(ref m_sequence, value, () => Sequence);
            }
        }

        /// <summary>
        /// Gets the name of the image to display for the given pair of connectors.
        /// </summary>
        /// <param name="subject">The left-hand connector.</param>
        /// <param name="other">The right-hand connector (null for none).</param>
        /// <returns>An image name.</returns>
        private static String GetImageName(IConnector subject, IConnector other)
        {
            // Get the connect-result for the given pair of connectors
            CanConnectResult result = GetCanConnectResult(subject, other);

            // Which image should be displayed?
            string imageName;
            // Sockets always get left arrows and every other connector gets right arrows. The
            // arrow is green only for CanConnectResult.Yes. Any other result, including having no
            // other connector, gives amber.
            if (subject is ISocket)
            {
                imageName = result == CanConnectResult.Yes ? "GreenLeftArrow" : "AmberLeftArrow";
            }
            else
            {
                imageName = result == CanConnectResult.Yes ? "GreenRightArrow" : "AmberRightArrow";
            }

            return imageName;
        }

        /// <summary>
        /// Gets a connect-result for the given pair of connectors.
        /// </summary>
        /// <param name="subject">The left-hand connector.</param>
        /// <param name="other">The right-hand connector (null for none).</param>
        /// <returns>A connect-result.</returns>
        private static CanConnectResult GetCanConnectResult(IConnector subject, IConnector other)
        {
            // Stays No unless the pair is one socket and one plug. A null other connector, or two
            // connectors of the same kind, therefore always gives No.
            CanConnectResult result = CanConnectResult.No;
            if (subject is ISocket && other is IPlug)
            {
                // Connectability is always asked from the subject's side of the pair.
                result = (subject as ISocket).GetCanConnectResult(other as IPlug);
            }
            else if (subject is IPlug && other is ISocket)
            {
                result = (subject as IPlug).GetCanConnectResult(other as ISocket);
            }
            return result;
        }

        /// <summary>
        /// Gets the image name(s) to which the item represented by this
        /// instance refers.
        /// </summary>
        public override string ImageName
        {
            get { return m_imageName; }
        }

        /// <summary>
        /// Gets or sets an action to perform when the user has double-clicked
        /// the visual related to this instance.
        /// </summary>
        public Action<ConnectorViewModel> DoubleClickAction { get; set; }

        /// <summary>
        /// Gets a command providing the functionality of performing an item
        /// action to occur when the visual element representing this instance
        /// is double-clicked.
        /// </summary>
        public ICommand PerformItemActionOnDoubleClickCommand { get; private set; }

        /// <summary>
        /// Executes the perform-item-action-on-double-click command.
        /// </summary>
        /// <param name="args">Event-related arguments, such as the originating event-args.</param>
        private void ExecutePerformItemActionOnDoubleClickCommand(EventToCommandArgs args)
        {
            // Determine the event-arguments of the double-click
            MouseButtonEventArgs eventArgs = args.EventArgs as MouseButtonEventArgs;

            // Invoke the action, if it exists
            Action<ConnectorViewModel> action = DoubleClickAction;
            // The command can fire on every click, so only the second click of a double-click runs
            // the action. The event arguments are read only when an action is set, and they must
            // then be mouse-button arguments. The action is read into a local once, so the test
            // and the call use the same delegate.
            if (action != null && eventArgs.ClickCount == 2)
            {
                action(this);
            }
        }

        /// <summary>
        /// Handles an event from the Connector class for which the current
        /// instance has subscribed.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="args">Arguments which identify and specify the event.</param>
        public void OnEvent(object sender, KeyedEventArgs<ConnectorEvent> args)
        {
            // Ensure the events occur on the required thread
            Synchronise(
                () =>
                {
                    // Which event has been raised?
                    switch (args.Key)
                    {
                        // Synchronise marshals the handler, so the state-changed action always
                        // runs on the required thread, whichever thread raised the event.
                        case ConnectorEvent.StateChanged:
                            OnStateChanged();
                            break;
                    }
                });
        }

        /// <summary>
        /// Handles an event from the Feature class for which the current
        /// instance has subscribed.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="args">Arguments which identify and specify the event.</param>
        public void OnEvent(object sender, KeyedEventArgs<FeatureEvent> args)
        {
            // Ensure the events occur on the required thread
            Synchronise(() =>
                            {
                                // Which event has been raised?
                                switch (args.Key)
                                {
                                    case FeatureEvent.TransformStateChanged:
                                        OnStateChanged();
                                        break;
                                }
                            });
        }

        /// <summary>
        /// Called when the current instance is being torn-down.
        /// </summary>
        protected override void OnDiscarding()
        {
            // After teardown the subject and host no longer call back into this instance, so the
            // state-changed action stops running for a discarded view model.
            base.OnDiscarding();

            // Unsubscribe
            Unsubscribe();
        }
    }
}

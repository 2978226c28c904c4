/*
 * Presents one plug–feature–socket link as three bindable names and three selection commands. The
 * constructor stores the three model objects, copies their names, subscribes one shared subscriber
 * to each object's Name event, and then builds the commands. A Name event refreshes only the name
 * of the object that sent it, wrapped in the inherited Synchronise call. Each command hands the
 * supplied action a one-element array holding its object. OnDiscarding removes the three
 * subscriptions.
 */
using System;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Server;
using System.Windows.Input;
using DALLETRA.Events;

namespace DALLETRA.ViewModel
{
    /// <summary>View model for <see cref="IFeature"/>, <see cref="IPlug"/> and <see cref="ISocket"/>.</summary>
    public sealed class FeatureChainLinkViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// One subscriber instance is shared by the plug, feature and socket, so its handlers tell
        /// them apart by comparing sender.
        /// </summary>
        private EventSubscriber m_subscriber;
        /// <summary>
        /// Receives a one-element array holding the selected plug, feature or socket.
        /// </summary>
        private Action<object[]> m_action;
        private string m_plugName;
        private string m_featureName;
        private string m_socketName;

        #endregion

        #region ctors

        internal FeatureChainLinkViewModel(Action<object[]> action, IPlug plug, IFeature feature, ISocket socket)
        {
            // Created first because the Subscribe calls pass it. Names are read before
            // subscribing, and plug, feature and socket must be non-null because UpdateState
            // dereferences each of them.
            m_subscriber = new EventSubscriber(this);
            m_action = action;
            this.Plug = plug;
            this.Feature = feature;
            this.Socket = socket;
            this.UpdateState();
            this.Subscribe(plug);
            this.Subscribe(socket);
            this.Subscribe(feature);
            this.SetCommands();
        }

        #endregion

        #region properties

        internal IPlug Plug { get; private set; }

        internal IFeature Feature { get; private set; }

        internal ISocket Socket { get; private set; }

        #endregion

        #region model properties converted to viewmodel properties

        private void UpdateState()
        {
            this.UpdatePlugName();
            this.UpdateFeatureName();
            this.UpdateSocketName();
        }

        private void UpdatePlugName()
        {
            this.PlugName = this.Plug.UserName;
        }

        private void UpdateFeatureName()
        {
            this.FeatureName = this.Feature.Name;
        }

        private void UpdateSocketName()
        {
            this.SocketName = this.Socket.UserName;
        }

        /// <summary>Gets the name of the <see cref="IPlug"/> of the <see cref="FeatureChainLinkViewModel"/>.</summary>
        public string PlugName
        {
            get
            {
                return m_plugName;
            }
            private set
            {
                this.SetProperty(ref m_plugName, value, () => this.PlugName);
            }
        }

        /// <summary>Gets the name of the <see cref="IFeature"/> of the <see cref="FeatureChainLinkViewModel"/>.</summary>
        public string FeatureName
        {
            get
            {
                return m_featureName;
            }
            private set
            {
                this.SetProperty(ref m_featureName, value, () => this.FeatureName);
            }
        }

        /// <summary>Gets the name of the <see cref="ISocket"/> of the <see cref="FeatureChainLinkViewModel"/>.</summary>
        public string SocketName
        {
            get
            {
                return m_socketName;
            }
            private set
            {
                this.SetProperty(ref m_socketName, value, () => this.SocketName);
            }
        }

        #endregion

        #region commands

        private void SetCommands()
        {
            // Each command reads its property when executed and passes a typed one-element array,
            // which array covariance lets through as object[]; the command parameter is ignored.
            this.SelectPlugCommand = new RelayCommand(o => m_action(new IPlug[] { this.Plug }));
            this.SelectFeatureCommand = new RelayCommand(o => m_action(new IFeature[] { this.Feature }));
            this.SelectSocketCommand = new RelayCommand(o => m_action(new ISocket[] { this.Socket }));
        }

        /// <summary>Gets the command to select the <see cref="IPlug"/> of the FeatureChainLinkViewModel.</summary>
        public ICommand SelectPlugCommand { get; private set; }

        /// <summary>Gets the command to select the <see cref="IFeature"/> of the FeatureChainLinkViewModel.</summary>
        public ICommand SelectFeatureCommand { get; private set; }

        /// <summary>Gets the command to select the <see cref="ISocket"/> of the FeatureChainLinkViewModel.</summary>
        public ICommand SelectSocketCommand { get; private set; }

        #endregion

        #region event subscription

        /// <summary>
        /// The plug and the socket are both subscribed through this connector overload, to the Name
        /// event only.
        /// </summary>
        private void Subscribe(IConnector connector)
        {
            connector.Subscribe(ConnectorEvent.Name, m_subscriber);
        }

        private void Subscribe(IFeature feature)
        {
            feature.Subscribe(FeatureEvent.Name, m_subscriber);
        }

        private void Unsubscribe(IConnector connector)
        {
            connector.Unsubscribe(ConnectorEvent.Name, m_subscriber);
        }

        private void Unsubscribe(IFeature feature)
        {
            feature.Unsubscribe(FeatureEvent.Name, m_subscriber);
        }

        #endregion

        #region private types

        private sealed class EventSubscriber :
            IKeyedEventSubscriber<ConnectorEvent>,
            IKeyedEventSubscriber<FeatureEvent>
        {
            #region fields

            FeatureChainLinkViewModel m_host;

            #endregion

            #region ctors

            public EventSubscriber(FeatureChainLinkViewModel host)
            {
                m_host = host;
            }

            #endregion

            #region IKeyedEventSubscriber<ConnectorEvent> Members

            public void OnEvent(object sender, KeyedEventArgs<ConnectorEvent> args)
            {
                // Reference comparison picks which name to refresh; if the plug and socket were
                // the same object, only PlugName would update. Other keys and senders are ignored.
                if (args.Key == ConnectorEvent.Name)
                {
                    if (sender == m_host.Plug)
                    {
                        // Each refresh is wrapped in the host's inherited Synchronise call rather
                        // than run inline in the handler.
                        m_host.Synchronise(() =>
                        {
                            m_host.UpdatePlugName();
                        });
                    }
                    else if (sender == m_host.Socket)
                    {
                        m_host.Synchronise(() =>
                        {
                            m_host.UpdateSocketName();
                        });
                    }
                }
            }

            #endregion

            #region IKeyedEventSubscriber<FeatureEvent> Members

            public void OnEvent(object sender, KeyedEventArgs<FeatureEvent> args)
            {
                // Only Name events from this link's own feature refresh FeatureName.
                if (args.Key == FeatureEvent.Name && sender == m_host.Feature)
                {
                    m_host.Synchronise(() =>
                    {
                        m_host.UpdateFeatureName();
                    });
                }
            }

            #endregion
        }

        #endregion

        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            // Undoes the three subscriptions made in the constructor, using the same subscriber
            // instance.
            this.Unsubscribe(this.Plug);
            this.Unsubscribe(this.Socket);
            this.Unsubscribe(this.Feature);
        }

    }
}

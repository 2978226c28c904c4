/*
 * Abstract base for a named component that sits in a parent chain and owns plugs and sockets,
 * whose lookup and ordering subclasses supply. Name changes are validated and can be cancelled.
 * Name, parent, enabled and busy changes are published as FeatureEvent keys through a prioritised
 * keyed publisher, and plug and socket moves go through a second publisher. Hierarchical names,
 * ToString and the callback relayer lookup all come from walking the Parent chain upward. Enabled
 * and busy changes can also be forwarded to a relayer found there, which is cached until a parent
 * change clears it.
 */
namespace DALLETRA.TransformFramework.Features
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Common;
    using Common.Attributes;
    using Events;
    using Server;
    using Server.Services;
    using Extensions;
    using Utilities;
    using Resources;
    using Attributes;
    using Serialization;

    [Serializable]
    [Feature(ResourceType = typeof(TextResources),
        UserFacing = false, TemplateNameKey = "Template_Feature", DescriptionKey = "Description_Feature")]
    public abstract class Feature : SyncCoordinator, IFeature
    {
        #region Fields

        /// <summary>
        /// Backing store for Name; it is written only by the Name setter, after validation and only
        /// when no subscriber cancels the change.
        /// </summary>
        private string m_userName;
        /// <summary>
        /// Not serialized, so a deserialized feature starts out not busy.
        /// </summary>
        [NonSerialized]
        private bool m_busy;
        /// <summary>
        /// Upward link used by GetHierarchicalName, GetCallbackRelayer and the ParentChanging and
        /// ParentChanged hooks.
        /// </summary>
        private IFeatureGroup m_parent;
        /// <summary>
        /// Not serialized; InitialiseNonSerialisedState assigns a fresh Guid each time it runs.
        /// </summary>
        [NonSerialized]
        private Guid m_token;
        /// <summary>
        /// Cache for GetCallbackRelayer, not serialized; ParentChanged and OnParentChanged reset it
        /// to null so the next lookup walks the current parent chain.
        /// </summary>
        [NonSerialized]
        private ICallbackRelayer m_relayer;

        #endregion

        #region Methods

        /// <summary>
        /// Disconnect works only through GetPlugs and GetSockets, so their results decide what it
        /// can reach.
        /// </summary>
        public abstract bool Hosts(IConnector connector);

        public abstract bool CanRevertName(IConnector connector);

        public abstract void RevertName(IConnector connector);

        public abstract T Find<T>(string[] names) where T : class;
        
        public abstract IMatchInfo[] Find(Regex regex,
            bool includeEmbeddedElements, bool includeContainedElements, int depth);

        public abstract ISocket[] GetSockets();
        
        public abstract IPlug[] GetPlugs();

        public abstract ISocket GetSocket(string userName);
        
        public abstract IPlug GetPlug(string userName);

        public abstract int GetPosition(ISocket socket);
        
        public abstract int GetPosition(IPlug plug);

        public abstract void Move(ISocket socket, int position);

        public abstract void Move(IPlug plug, int position);

        #endregion
        #region Constructors and Destructor

        /// <summary>
        /// GetDefaultName is virtual and is called here, so an override runs before the derived
        /// constructor body has set any of its own fields. Assigning through Name also validates
        /// the value and raises NameChanging and NameChanged.
        /// </summary>
        protected Feature()
        {
            this.Name = this.GetDefaultName();
        }

        /// <summary>
        /// Goes through the Name setter, so the given name is validated and change events fire,
        /// with null as the old value.
        /// </summary>
        protected Feature(string name)
        {
            this.Name = name;
        }

        protected override void InitialiseNonSerialisedState()
        {
            // Base state is initialised first; then the token is replaced, so a feature gets a new
            // token after each such initialisation.
            base.InitialiseNonSerialisedState();
            m_token = Guid.NewGuid();
        }

        #endregion

        #region Properties

        [StateSignature(false)]
        [MergableProperty(false)]
        [LocalizedDescription(typeof(TextResources), "LD_Feature_Name")]
        public virtual string Name
        {
            get
            {
                return m_userName;
            }

            set
            {
                // The out argument overwrites value, so the stored name is whatever
                // IsValidFeatureName hands back rather than the caller's string; its bool result
                // is not used here.
                FeatureUtils.IsValidFeatureName(value, true, out value);
                string existingName = this.Name;
                // String != is ordinal, so setting the same name raises no events, while a change
                // in letter case alone, such as "a" to "A", does.
                if (existingName != value)
                {
                    var args = new ValueChangingEventArgs<string>(existingName, value);
                    this.OnNameChanging(args);
                    // Any NameChanging subscriber can set Cancel; the old name is then kept and
                    // NameChanged is not raised.
                    if (!args.Cancel)
                    {
                        m_userName = value;
                        var changed = new ValueChangedEventArgs<string>(existingName, value);
                        this.OnNameChanged(changed);
                    }
                }
            }
        }

        /// <summary>
        /// Starts as true, which matches the DefaultValue attribute, so designers treat true as the
        /// unchanged state.
        /// </summary>
        bool m_enabled = true;
        [LocalizedCategory(typeof(TextResources), "Category_Status")]
        [LocalizedDescription(typeof(TextResources), "LD_Feature_Enabled")]
        [DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                // The public setter never broadcasts; only a subclass calling SetEnabled(value,
                // true) forwards the change to the relayer.
                this.SetEnabled(value, false);
            }
        }

        /// <summary>
        /// Setting the current value again does nothing. On a real change the EnabledChanged event
        /// always fires, and the relayer is told only when broadcastChange is true and a relayer is
        /// in Operation mode.
        /// </summary>
        protected virtual void SetEnabled(bool value, bool broadcastChange)
        {
            if (m_enabled != value)
            {
                m_enabled = value;

                this.OnEnabledChanged(EventArgs.Empty);

                if (broadcastChange)
                {
                    var relayer = this.GetCallbackRelayer();
                    if (relayer != null && relayer.ClientMode == ClientMode.Operation)
                    {
                        // The relayer gets the feature's full hierarchical name as an array, not a
                        // reference to the feature.
                        var fn = this.GetHierarchicalName().ToArray();
                        relayer.OnEnabledChanged(fn, value);
                    }
                }
            }
        }

        [Browsable(false)]
        [StateSignature(false)]
        public virtual bool Busy
        {
            get
            {
                return m_busy;
            }

            protected set
            {
                bool raiseEvent;
                // The compare and the write happen together under SyncLock, so if two threads both
                // set true, only one of them sees a change and raises the event.
                lock (this.SyncLock)
                {
                    raiseEvent = Busy != value;
                    if (raiseEvent)
                    {
                        m_busy = value;
                    }
                }

                // Events and relayer calls run outside the lock, so handlers do not run while
                // SyncLock is held.
                if (raiseEvent)
                {
                    this.OnBusyChanged(EventArgs.Empty);

                    var relayer = this.GetCallbackRelayer();
                    // Unlike Enabled, every real busy change is forwarded whenever a relayer in
                    // Operation mode is found; there is no broadcast flag.
                    if (relayer != null && relayer.ClientMode == ClientMode.Operation)
                    {
                        var fn = this.GetHierarchicalName().ToArray();
                        relayer.OnBusyChanged(fn, value);
                    }
                }
            }
        }

        [ReadOnly(true)]
        [LocalizedDescription(typeof(TextResources), "LD_Feature_Parent")]
        public IFeatureGroup Parent
        {
            get
            {
                return m_parent;
            }
            // There is no equality check, so assigning the same parent still raises ParentChanging
            // and ParentChanged. ParentChanged also drops the cached relayer.
            set
            {
                this.OnParentChanging(EventArgs.Empty);                
                m_parent = value;
                this.OnParentChanged(EventArgs.Empty);
            }
        }

        [Browsable(false)]
        [StateSignature(false)]
        public Guid Token
        {
            get
            {
                return m_token;
            }
        }

        /// <summary>
        /// By default operational requests are served only while Enabled; subclasses can override
        /// this to add their own conditions.
        /// </summary>
        protected virtual bool CanServiceOperationalRequests
        {
            get
            {
                return this.Enabled;
            }
        }

        #endregion

        #region Implementation of IHierarchicalComponent

        public virtual IHierarchicalName GetHierarchicalName()
        {
            return this.GetHierarchicalName(null);
        }

        /// <summary>
        /// Names are added with AppendRoot from this feature upward, and the walk stops after
        /// adding root. Root is found by reference. With a null root the whole chain up to the
        /// topmost feature is kept. If root is not this feature or an ancestor, the result is
        /// cleared. For a chain A (parent of) B (parent of) C, C.GetHierarchicalName(B) holds the
        /// names of B and C, while passing an unrelated feature gives an empty name.
        /// </summary>
        public virtual IHierarchicalName GetHierarchicalName(object root)
        {
            bool extractPath = (root == null);
            var name = new HierarchicalName();
            for (IFeature feature = this; feature != null; feature = feature.Parent)
            {
                name.AppendRoot(feature.Name);

                if (feature == root)
                {
                    extractPath = true;
                    break;
                }
            }

            if (!extractPath)
            {
                name.Clear();
            }

            return name;
        }

        #endregion

        #region Implementation of ISearchable

        /// <summary>
        /// The regex is tried against each value in turn. On the first match the whole test-data
        /// array is returned; if nothing matches, the result is null.
        /// </summary>
        public KeyValuePair<string, string>[] GetMatchInfo(Regex regex)
        {
            var testData = this.GetMatchTestData();

            bool matched = false;
            foreach (var keyValue in testData)
            {
                if (regex.IsMatch(keyValue.Value))
                {
                    matched = true;
                    break;
                }
            }

            return matched ? testData : null;
        }

        /// <summary>
        /// Default search fields are the name and the template name; overrides can return more
        /// pairs to make other values searchable.
        /// </summary>
        protected virtual KeyValuePair<string, string>[] GetMatchTestData()
        {
            return new[] { new KeyValuePair<string, string>("Name", this.Name),
                new KeyValuePair<string, string>("TemplateName", this.TemplateName)
            };
        }

        #endregion

        #region Implementation of IConnectable

        /// <summary>
        /// Every plug is disconnected, then every socket. The result is true when any call returned
        /// a non-empty collection; null or empty results count as nothing disconnected.
        /// </summary>
        public bool Disconnect()
        {
            bool anyDisconnected = false;
            foreach (IPlug plug in this.GetPlugs())
            {
                var sockets = plug.Disconnect();
                anyDisconnected |= (sockets != null) && sockets.Any();
            }

            foreach (ISocket socket in this.GetSockets())
            {
                var plugs = socket.Disconnect();
                anyDisconnected |= (plugs != null) && plugs.Any();
            }

            return anyDisconnected;
        }

        #endregion

        #region Implementation of IKeyedEventSubscriber<FeatureEvent>
        
        public virtual void OnEvent(object sender, KeyedEventArgs<FeatureEvent> args)
        {
            // A sender that is not an IFeature becomes null here, and the `as` casts below give
            // null when the inner args have another type.
            var feature = sender as IFeature;
            // Keys with no case are ignored; each listed key goes to a protected hook that
            // subclasses override.
            switch (args.Key)
            {
                case FeatureEvent.NameChanging:
                    this.NameChanging(feature, args.InnerEventArgs as ValueChangingEventArgs<string>);
                    break;
                case FeatureEvent.NameChanged:
                    this.NameChanged(feature, args.InnerEventArgs as ValueChangedEventArgs<string>);
                    break;
                case FeatureEvent.ApiChanging:
                    this.ApiChanging(feature, args.InnerEventArgs as ApiChangingEventArgs);
                    break;
                case FeatureEvent.ApiChanged:
                    this.ApiChanged(feature, args.InnerEventArgs as ApiChangedEventArgs);
                    break;
                case FeatureEvent.ParentChanging:
                    this.ParentChanging(feature, args.InnerEventArgs);
                    break;
                case FeatureEvent.ParentChanged:
                    this.ParentChanged(feature, args.InnerEventArgs);
                    break;
                case FeatureEvent.ConnectorUserNameChanging:
                    this.ConnectorUserNameChanging(feature, args.InnerEventArgs as ConnectorUserNameChangingEventArgs);
                    break;
                case FeatureEvent.ConnectorUserNameChanged:
                    this.ConnectorUserNameChanged(feature, args.InnerEventArgs as ConnectorUserNameChangedEventArgs);
                    break;
                case FeatureEvent.EnabledChanged:
                    this.EnabledChanged(feature, args.InnerEventArgs);
                    break;
                case FeatureEvent.BusyChanged:
                    this.BusyChanged(feature, args.InnerEventArgs);
                    break;
            }
        }

        protected virtual void NameChanging(IFeature sender, ValueChangingEventArgs<string> e)
        {
        }

        protected virtual void NameChanged(IFeature sender, ValueChangedEventArgs<string> e)
        {
        }

        protected virtual void ApiChanging(IFeature sender, ApiChangingEventArgs e)
        {
        }

        protected virtual void ApiChanged(IFeature sender, ApiChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only a change announced by this feature's own parent is re-raised as this feature's
        /// ParentChanging. That lets its own subscribers learn that an ancestor is about to move.
        /// </summary>
        protected virtual void ParentChanging(IFeature sender, EventArgs e)
        {
            if (sender == this.Parent)
            {
                this.OnParentChanging(EventArgs.Empty);
            }
        }

        protected virtual void ParentChanged(IFeature sender, EventArgs e)
        {
            // The relayer cache is cleared for any sender, before the parent check, because an
            // ancestor change can alter which facilitator the lookup would find.
            m_relayer = null;
            if (sender == this.Parent)
            {
                this.OnParentChanged(EventArgs.Empty);
            }
        }

        protected virtual void ConnectorUserNameChanging(IFeature sender, ConnectorUserNameChangingEventArgs e)
        {
        }

        protected virtual void ConnectorUserNameChanged(IFeature sender, ConnectorUserNameChangedEventArgs e)
        {
        }

        protected virtual void EnabledChanged(IFeature sender, EventArgs e)
        {
        }

        protected virtual void BusyChanged(IFeature sender, EventArgs e)
        {
        }

        #endregion

        #region Event Handling

        protected virtual void OnNameChanging(ValueChangingEventArgs<string> e)
        {
            this.RaiseEvent(FeatureEvent.NameChanging, e);
        }

        protected virtual void OnNameChanged(ValueChangedEventArgs<string> e)
        {
            this.RaiseEvent(FeatureEvent.NameChanged, e);
        }

        protected virtual void OnApiChanging(ApiChangingEventArgs e)
        {
            this.RaiseEvent(FeatureEvent.ApiChanging, e);
        }

        protected virtual void OnApiChanged(ApiChangedEventArgs e)
        {
            this.RaiseEvent(FeatureEvent.ApiChanged, e);
        }

        protected virtual void OnParentChanging(EventArgs e)
        {
            this.RaiseEvent(FeatureEvent.ParentChanging, e);
        }

        protected virtual void OnParentChanged(EventArgs e)
        {
            // The cache is cleared before firing, so subscribers that query the relayer during
            // ParentChanged trigger a fresh lookup.
            m_relayer = null;
            this.RaiseEvent(FeatureEvent.ParentChanged, e);
        }

        protected virtual void OnConnectorUserNameChanging(ConnectorUserNameChangingEventArgs e)
        {
            this.RaiseEvent(FeatureEvent.ConnectorUserNameChanging, e);
        }

        protected virtual void OnConnectorUserNameChanged(ConnectorUserNameChangedEventArgs e)
        {
            this.RaiseEvent(FeatureEvent.ConnectorUserNameChanged, e);
        }

        protected virtual void OnEnabledChanged(EventArgs e)
        {
            this.RaiseEvent(FeatureEvent.EnabledChanged, e);
        }

        protected virtual void OnBusyChanged(EventArgs e)
        {
            this.RaiseEvent(FeatureEvent.BusyChanged, e);
        }

        private void RaiseEvent(FeatureEvent eventKey, EventArgs e)
        {
            // The publisher is passed this as sender; OnEvent on the receiving side casts that
            // sender to IFeature.
            m_featureEventPublisher.Fire(eventKey, this, e);
        }

        protected virtual void OnSocketMoved(ConnectableEventArgs e)
        {
            // Socket and plug moves go to the separate ConnectableEvent publisher, so FeatureEvent
            // subscribers do not receive them.
            this.RaiseEvent(ConnectableEvent.SocketMoved, e);
        }

        protected virtual void OnPlugMoved(ConnectableEventArgs e)
        {
            this.RaiseEvent(ConnectableEvent.PlugMoved, e);
        }

        private void RaiseEvent(ConnectableEvent eventKey, EventArgs e)
        {
            m_connectableEventPublisher.Fire(eventKey, this, e);
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            // The text is the full hierarchical name, because GetHierarchicalName() passes a null
            // root.
            return this.GetHierarchicalName().ToString();
        }

        #endregion

        #region  Public

        [StateSignature(false)]
        [LocalizedDescription(typeof(TextResources), "LD_Feature_TemplateName")]
        public string TemplateName
        {
            get
            {
                // Worked out from the runtime type, so each subclass reports its own template name
                // without overriding this property.
                return FeatureUtils.GetTemplateName(this.GetType());
            }
        }  
        
        protected virtual string GetDefaultName()
        {
            return FeatureUtils.CreateDefaultName(this.GetType());
        }

        #endregion

        #region  Infrastructural Public API Support

        /// <summary>
        /// Both publishers are built with every value of their enum as keys. Field initializers run
        /// before any constructor body, so the publishers already exist when a constructor raises
        /// name events through the Name setter.
        /// </summary>
        private PrioritisedKeyedEventPublisher<FeatureEvent, EventPriority> m_featureEventPublisher = new PrioritisedKeyedEventPublisher<FeatureEvent, EventPriority>((FeatureEvent[])Enum.GetValues(typeof(FeatureEvent)));
        private KeyedEventPublisher<ConnectableEvent> m_connectableEventPublisher = new KeyedEventPublisher<ConnectableEvent>((ConnectableEvent[])Enum.GetValues(typeof(ConnectableEvent)));

        #region IKeyedEventPublisher<FeatureEvent>

        public virtual void Subscribe(FeatureEvent eventKey, IKeyedEventSubscriber<FeatureEvent> subscriber)
        {
            m_featureEventPublisher.Subscribe(eventKey, subscriber);
        }

        public virtual void Subscribe(FeatureEvent eventKey, EventPriority priority, IKeyedEventSubscriber<FeatureEvent> subscriber)
        {
            m_featureEventPublisher.Subscribe(eventKey, priority, subscriber);
        }

        public virtual void Subscribe(ConnectableEvent eventKey, IKeyedEventSubscriber<ConnectableEvent> subscriber)
        {
            m_connectableEventPublisher.Subscribe(eventKey, subscriber);
        }

        public virtual void Unsubscribe(FeatureEvent eventKey, IKeyedEventSubscriber<FeatureEvent> subscriber)
        {
            m_featureEventPublisher.Unsubscribe(eventKey, subscriber);
        }

        public virtual void Unsubscribe(FeatureEvent eventKey, EventPriority priority, IKeyedEventSubscriber<FeatureEvent> subscriber)
        {
            m_featureEventPublisher.Unsubscribe(eventKey, priority, subscriber);
        }

        public virtual void Unsubscribe(ConnectableEvent eventKey, IKeyedEventSubscriber<ConnectableEvent> subscriber)
        {
            m_connectableEventPublisher.Unsubscribe(eventKey, subscriber);
        }

        public bool SupportsEvent(FeatureEvent eventKey)
        {
            return m_featureEventPublisher.SupportsEvent(eventKey);
        }

        public bool SupportsEvent(ConnectableEvent eventKey)
        {
            return m_connectableEventPublisher.SupportsEvent(eventKey);
        }

        #endregion

        #endregion

        #region Internal Application Support


        #region Support for Notifications

        /// <summary>
        /// The lookup starts at Parent, not at this feature, and uses the first
        /// ICallbackFacilitator found going upward. When none is found the result is null and
        /// nothing is cached, so the next call searches again.
        /// </summary>
        protected ICallbackRelayer GetCallbackRelayer()
        {
            if (m_relayer == null)
            {
                var facilitator = FindInFeatureHierarchy<ICallbackFacilitator>(Parent);
                if (facilitator != null)
                {
                    m_relayer = facilitator.CallbackRelayer;
                }
            }
            return m_relayer;
        }
        /// <summary>
        /// Finds the first item of the specified type in the hierarchy of features specified.
        /// </summary>
        /// <typeparam name="T">Type of item to search for.</typeparam>
        /// <param name="feature">Feature to begin searching.</param>
        /// <returns>First item matching specified type or <c>null</c> if no matching item is found.</returns>
        public static T FindInFeatureHierarchy<T>(IFeature feature) where T : class
        {
            if (feature == null)
            {
                return null;
            }

            var foundFeature = feature as T;
            if (foundFeature == null)
            {
                // Each call climbs one level, so recursion depth equals the number of ancestors
                // visited. It ends at a feature whose Parent is null.
                return FindInFeatureHierarchy<T>(feature.Parent);
            }
            else
            {
                return foundFeature;
            }
        }

        
        #endregion
        #endregion

        #region structs, Enums, Delegates


        #region Nested type: FeatureNotAbortedDeterminant
        [Serializable, Obsolete("Use the DALLETRA.TransformFramework.Features." + nameof(AbortableNotAbortedDeterminant) + " class instead.")]
        internal class FeatureNotAbortedDeterminant : DeterminantBase<Feature>
        {
            /// <summary>
            /// The feature given here is the Target that Evaluate checks each time the chain is
            /// invoked.
            /// </summary>
            public FeatureNotAbortedDeterminant(Feature feature)
            {
                this.Target = feature;
            }

            protected override bool Evaluate()
            {                
                var abortable = this.Target as IAbortable;
                // A target that does not implement IAbortable counts as never aborted, so the
                // check passes; an IAbortable target passes only while Aborted is false.
                return (abortable == null || !abortable.Aborted);
            }
        }
        #endregion
        
        #endregion
    }
}

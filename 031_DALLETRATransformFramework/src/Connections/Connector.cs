using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections
{
    /// <summary>
    /// Defines a connector port for a feature
    /// </summary>
    [Serializable]
    public abstract class Connector : SyncCoordinator, IConnector
    {
        [LocalizedDescription(typeof (TextResources), "LD_Connector_DataType")]
        public abstract Type DataType { get; }

        #region Constructors
        /// <summary>Initializes a new instance of the <see cref="Connector"/> class.</summary>
        /// <param name="name">Name of connector</param>
        protected Connector(string name) : this(name, null) {}

        /// <summary>Initializes a new instance of the <see cref="Connector"/> class.</summary>
        /// <param name="name">Host-specific name of the connector (may not contain spaces)</param>
        /// <param name="userName">Editable user name of the connector (may contain spaces).  Defaults
        /// to name, if not specified.</param>
        protected Connector(string name, string userName)
        {
            // The UserName setter runs here and raises the changing and changed events. m_userName
            // starts null, so any non-null name counts as a change. The field initializer for
            // m_publisher has already run, so the events have a publisher to fire through.
            Name = name;
            UserName = userName ?? name;
            // This compares the raw arguments, not the stored values. It stays null when userName
            // is omitted or equals name, and InitialUserName then falls back to Name.
            m_initialUserName = name == userName ? null : userName;
        }
        #endregion

        /// <summary>
        /// Gets the name of the connector
        /// </summary>
        [StateSignature(false)]
        [Browsable(false)]
        public string Name
        {
            get { return m_name; }
            private set
            {
                // The out parameter replaces value, and the boolean result is not consulted.
                FeatureUtils.IsValidConnectorName(value, true, out value);
                m_name = value;
            }
        }

        /// <summary>
        /// Gets and sets the user-friendly name of the connector
        /// </summary>
        [StateSignature(false)]
        [MergableProperty(false)]
        [LocalizedDescription(typeof(TextResources), "LD_Connector_UserName")]
        public string UserName
        {
            get { return m_userName; }
            set
            {
                FeatureUtils.IsValidConnectorName(value, true, out value);
                string oldValue = UserName;
                // This compares after the name has been replaced by the out value. Assigning the
                // same name raises no events.
                if (oldValue != value)
                {
                    ValueChangingEventArgs<string> changingArgs = new ValueChangingEventArgs<string>(oldValue, value);
                    OnUserNameChanging(changingArgs);
                    // A cancelled change keeps the old name, and no changed event is raised.
                    if (!changingArgs.Cancel)
                    {
                        m_userName = value;
                        ValueChangedEventArgs<string> e = new ValueChangedEventArgs<string>(oldValue, value);
                        OnUserNameChanged(e);
                    }
                }
            }
        }

        [StateSignature(false)]
        [Browsable(false)]
        public string InitialUserName
        {
            // Falls back to Name when the constructor received no distinct user name.
            get { return m_initialUserName ?? Name; }
        }

        /// <summary>
        /// Gets the description of the connector
        /// </summary>
        [StateSignature(false)]
        [LocalizedDescription(typeof (TextResources), "LD_Connector_Description")]
        public string Description
        {
            get
            {
                IFeature host = Host;
                if (host == null) return null;
                // Attributes are matched on the fixed Name, not the editable UserName, and
                // inherited attributes are included.
                FeatureConnectorDescriptionAttribute fcd = host.GetType().GetCustomAttributes<FeatureConnectorDescriptionAttribute>(true).Where(a => a.Name == Name).FirstOrDefault();
                if (fcd != null)
                    return fcd.Description;
                return null;
            }
        }
        
        /// <summary>
        /// Gets and sets the feature that contains this connector
        /// </summary>
        [LocalizedDescription(typeof (TextResources), "LD_Connector_Host")]
        [ReadOnly(true)]
        public virtual IFeature Host
        {
            get { return m_host; }
            set
            {
                IFeature oldHost = m_host;
                // A host may only be assigned after its Hosts(this) reports this connector. Add
                // the connector to the feature first, then set Host.
                if (value != null && !IsContainedInHost(value))
                    throw new InvalidOperationException("The supplied host must contain this connector before this property can be set");
                // Clearing Host is refused while the old host still reports this connector, so
                // removal from the host must come first. Setting null when already null is
                // allowed.
                if (value == null && oldHost != null && IsContainedInHost(oldHost))
                    throw new InvalidOperationException("This connector must be removed from its current host before this property can be nullified");
                m_host = value;
            }
        }

        private bool IsContainedInHost(IFeature host)
        {
            return host.Hosts(this);
        }

        /// <summary>
        /// Gets the fully-qualified path to the Connector
        /// </summary>
        public IHierarchicalName GetHierarchicalName()
        {
            return GetHierarchicalName(null);
        }

        public IHierarchicalName GetHierarchicalName(object root)
        {
            IHierarchicalName hierarchicalName;
            IFeature host = Host;
            if (host == null)
            {
                hierarchicalName = new HierarchicalName();
                // An unhosted connector has an empty path unless no root is given or it is itself
                // the root.
                if (this == root || root == null)
                    hierarchicalName.AppendRoot(UserName);
            }
            else
            {
                hierarchicalName = host.GetHierarchicalName(root);
                // A leaf is appended only when the host produced a non-empty path. If the host
                // lies outside root, the connector is left out as well.
                if (hierarchicalName.ToArray().Length > 0) hierarchicalName.AppendLeaf(UserName);
            }
            return hierarchicalName;
        }

        #region IKeyedEventPublisher<ConnectorEvent> Members

        /// <summary>
        /// Every ConnectorEvent value is registered up front, so SupportsEvent is true for each
        /// defined key.
        /// </summary>
        private KeyedEventPublisher<ConnectorEvent> m_publisher = new KeyedEventPublisher<ConnectorEvent>((ConnectorEvent[])Enum.GetValues(typeof(ConnectorEvent)));

        /// <summary>
        /// Subscribes an event consumer to specified event.
        /// </summary>
        /// <param name="eventKey">Type of event</param>
        /// <param name="subscriber">Event consumer (must implement IKeyedEventSubscriber)</param>
        public void Subscribe(ConnectorEvent eventKey, IKeyedEventSubscriber<ConnectorEvent> subscriber)
        {
            ((KeyedEventPublisherBase<ConnectorEvent>)m_publisher).Subscribe(eventKey, subscriber);
        }

        /// <summary>
        /// Unsubscribes an event consumer from specified event
        /// </summary>
        /// <param name="eventKey">Type of event</param>
        /// <param name="subscriber">Event consumer (must implement IKeyedEventSubscriber)</param>
        public void Unsubscribe(ConnectorEvent eventKey, IKeyedEventSubscriber<ConnectorEvent> subscriber)
        {
            ((KeyedEventPublisherBase<ConnectorEvent>)m_publisher).Unsubscribe(eventKey, subscriber);
        }

        /// <summary>
        /// Checks to see if this publisher supports the specified event
        /// </summary>
        /// <param name="eventKey">Type of event</param>
        /// <returns>True if the event is supported, otherwise false</returns>
        public bool SupportsEvent(ConnectorEvent eventKey)
        {
            return m_publisher.SupportsEvent(eventKey);
        }

        /// <summary>
        /// Raises the user name changing event.
        /// </summary>
        /// <param name="e">The arguments</param>
        protected virtual void OnUserNameChanging(ValueChangingEventArgs<string> e)
        {
            this.RaiseEvent(ConnectorEvent.UserNameChanging, e);
        }

        /// <summary>
        /// Raises the user name changed event.
        /// </summary>
        /// <param name="e">The arguments</param>
        protected virtual void OnUserNameChanged(ValueChangedEventArgs<string> e)
        {
            this.RaiseEvent(ConnectorEvent.UserNameChanged, e);
        }

        #endregion

        /// <summary>
        /// Fires an event.
        /// </summary>
        private void RaiseEvent(ConnectorEvent eventKey, EventArgs e)
        {
            m_publisher.Fire(eventKey, this, e);
        }

        /// <summary>
        /// Throws an exception with a source determined by the instance
        /// </summary>
        protected void Throw(string message, Exception ex)
        {
            string[] sourceName;
            try
            {
                // If building the path throws, SourceName becomes null, so that failure cannot
                // replace the TransformException thrown below.
                var name = GetHierarchicalName();
                sourceName = name.ToArray();
            }
            catch
            {
                sourceName = null;
            }
            var ex2 = new TransformException(message, this);
            ex2.SourceName = sourceName;
            throw ex2;
        }

        /// <summary>
        /// Linking is allowed when either connector has no host. Otherwise both hosts must share
        /// the same Parent, which also holds when both parents are null.
        /// </summary>
        public static bool CanConnectByParent(IConnector c1, IConnector c2)
        {
            return
                c1.Host == null ||
                c2.Host == null ||
                c1.Host.Parent == c2.Host.Parent;
        }

        public override string ToString()
        {
            return GetHierarchicalName().ToString();
        }

        /// <summary>
        /// Returns every test pair if any single value matches, otherwise null. For example, a
        /// regex of "^Out" with initial name "Output1" and current name "Result" returns both
        /// pairs.
        /// </summary>
        public KeyValuePair<string, string>[] GetMatchInfo(Regex regex)
        {
            var testData = GetMatchTestData();
            bool isMatched = false;
            foreach (var item in testData)
            {
                if (regex.IsMatch(item.Value))
                {
                    isMatched = true;
                    break;
                }
            }
            if (!isMatched)
                return null;
            return testData;
        }

        protected virtual KeyValuePair<string, string>[] GetMatchTestData()
        {
            return new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("InitialUserName", InitialUserName),
                new KeyValuePair<string, string>("CurrentUserName", UserName)
            };
        }

        private string m_initialUserName;
        private string m_name;
        private string m_userName;

        private IFeature m_host;
    }

}

using System;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Runtime.Serialization;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Serialization;
using DALLETRA.Resources;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Projects
{
    /// <summary>
    /// Provides an abstract base class for implementation of projects. A project provides a way for features to be grouped together in a logical way.
    /// </summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_Projects")]
    [FeatureConnectorDescription("Entry", typeof(TextResources), "FCD_ProjectBase_Entry")]
    [FeatureConnectorDescription("Exit", typeof(TextResources), "FCD_ProjectBase_Exit")]
    public abstract class ProjectBase : InputOutputGroupBase, IProject, IPasswordRequester, IInterruptFacilitator, IDeserializationCallback
    {
        /// <summary>
        /// Set only while this class copies a name between an entry or exit point and its inner
        /// connector, so the changing handler does not re-check its own change. It is not
        /// serialized and is always reset in a finally block.
        /// </summary>
        [NonSerialized]
        private bool m_entryOrExitPointUserNameChanged;
        /// <summary>
        /// Optional so that streams written without this field still deserialize; a missing value
        /// reads as false, which means not secured.
        /// </summary>
        [OptionalField]
        private bool m_secured;
        private IPlug m_entryPoint;
        private ISocket m_exitPoint;
        [NonSerialized]
        private ICallbackRelayer m_callbackRelayer;
        [NonSerialized]
        private IPasswordProvider m_passwordProvider;
        /// <summary>
        /// The interrupt manager, owner password and publisher are serialized with the project, so
        /// breakpoints and the lock travel with it.
        /// </summary>
        private InterruptManager m_interruptManager = new InterruptManager();
        private EncryptedPassword m_ownerPassword = new EncryptedPassword();
        /// <summary>
        /// Records that the owner password was accepted in this session. While it is true,
        /// IsPasswordProtected returns false; deserialization clears it except for remoting and
        /// cloning.
        /// </summary>
        private bool m_correctPasswordSupplied;
        private bool m_protect;
        /// <summary>
        /// The client's password is kept only in memory and is never serialized, so a loaded
        /// project must be unlocked again.
        /// </summary>
        [NonSerialized]
        private SecureString m_secureClientPassword;
        /// <summary>
        /// Every PasswordRequesterEvent value is registered up front, so SupportsEvent is true for
        /// each member of the enum.
        /// </summary>
        private KeyedEventPublisher<PasswordRequesterEvent> m_publisher = new KeyedEventPublisher<PasswordRequesterEvent>((PasswordRequesterEvent[])Enum.GetValues(typeof(PasswordRequesterEvent)));

        /// <summary>
        /// Initialises a new instance of the <see cref="ProjectBase"/> class.
        /// </summary>
        protected ProjectBase() : base()
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="ProjectBase"/> class.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        protected ProjectBase(string name) : base(name)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="ProjectBase"/> class.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <param name="features">The features to add to the project.</param>
        protected ProjectBase(string name, IFeature[] features)
            : base(name)
        {
            // A null array adds nothing. Each Add goes through the password check, and a project
            // that has just been built has no password yet.
            if (features != null)
            {
                foreach (IFeature feature in features)
                {
                    Add(feature);
                }
            }
        }

        /// <summary>
        /// Generates the entry and exit point names and assigns default values and user names.
        /// </summary>
        protected override void Instantiate()
        {
            base.Instantiate();
            // This must run after base.Instantiate has created the default plugs and sockets,
            // because it reads EntryPoint and ExitPoint.
            CoordinateEntryAndExitPointNames();
        }

        /// <summary>
        /// Gets a value indicating whether configuration of connectors is allowed.
        /// </summary>
        public sealed override bool CanConfigure
        {
            get
            {
                // A project always has exactly its fixed entry and exit points, so connectors
                // cannot be configured from outside.
                return false;
            }
        }

        /// <summary>
        /// Coordinates entry and exit point names.
        /// </summary>
        private void CoordinateEntryAndExitPointNames()
        {
            // The inner Input mirrors the outer EntryPoint, and the inner Output mirrors the outer
            // ExitPoint.
            Input.UserName = EntryPoint.UserName;
            Output.UserName = ExitPoint.UserName;
        }

        /// <summary>
        /// Raises the <see cref="ConnectorUserNameChanging"/> event.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">An <see cref="ConnectorUserNameChangingEventArgs"/> with the event data.</param>
        protected override void ConnectorUserNameChanging(IFeature sender, ConnectorUserNameChangingEventArgs e)
        {
            // We are changing the user name ourselves in order to
            // coordinate entry and exit points so don't need to
            // check what is going on.
            if (m_entryOrExitPointUserNameChanged)
            {
                // This is the echo of a name copied by ConnectorUserNameChanged, and it must not
                // be vetoed or copied back.
                return;
            }

            base.ConnectorUserNameChanging(sender, e);
            // Once the base class has rejected the change, neither point is touched.
            if (e.Cancel)
            {
                return;
            }

            // Renaming an inner connector first renames its outer partner. The name is then read
            // back to see whether the partner accepted it.
            string newName = e.NewValue;
            IConnector connector = e.Connector;
            IPlug entryPoint = EntryPoint;
            IPlug projectOutput = Output;
            ISocket exitPoint = ExitPoint;
            ISocket projectInput = Input;

            // If the partner rejected the name or altered it, the read-back value differs and the
            // original rename is cancelled. This keeps both names equal.
            string coordinatedNewName;
            if (connector == projectInput)
            {
                // Project input is modified, so update entry point.
                entryPoint.UserName = newName;

                // Check that project input is still connected to entry point.
                // If not then we need to cancel the change.
                coordinatedNewName = entryPoint.UserName;
            }
            else if (connector == projectOutput)
            {
                // Project output is modified, so update the exit point.
                exitPoint.UserName = newName;

                // Check that project output is still connected to exit point.
                // If not then we need to cancel the change.
                coordinatedNewName = exitPoint.UserName;
            }
            else
            {
                // Any other connector has no partner to keep in step, so it always passes this
                // check.
                coordinatedNewName = newName;
            }

            if (coordinatedNewName != newName)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Raises the <see cref="ConnectorUserNameChanged"/> event.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">A <see cref="ConnectorUserNameChangedEventArgs"/> with the event data.</param>
        protected override void ConnectorUserNameChanged(IFeature sender, ConnectorUserNameChangedEventArgs e)
        {
            // Here the rename goes outward to inward: a new entry or exit point name is pushed
            // onto Input or Output.
            base.ConnectorUserNameChanged(sender, e);

            string newName = e.NewValue;
            IConnector connector = e.Connector;
            IPlug entryPoint = EntryPoint;
            IPlug projectOutput = Output;
            ISocket exitPoint = ExitPoint;
            ISocket projectInput = Input;

            try
            {
                if (connector == entryPoint)
                {
                    // The flag is raised before the assignment so that the changing handler lets
                    // the copy through without re-coordinating, which would loop back to this
                    // connector.
                    m_entryOrExitPointUserNameChanged = true;
                    projectInput.UserName = newName;
                }
                else if (connector == exitPoint)
                {
                    m_entryOrExitPointUserNameChanged = true;
                    projectOutput.UserName = newName;
                }
            }
            finally
            {
                // The flag is cleared even if the assignment throws; otherwise every later rename
                // would skip validation.
                m_entryOrExitPointUserNameChanged = false;
            }
        }

        /// <summary>
        /// Called when the project entry point is signalled.
        /// </summary>
        protected virtual void Enter()
        {
            // Signalling the entry point fires the inner Input, passing the signal into the
            // contained features.
            TriggerInput();
        }

        /// <summary>
        /// Called when the project entry point is signalled and passes the supplied data along.
        /// </summary>
        /// <typeparam name="T">The type of the passed data.</typeparam>
        /// <param name="data">The data passed to the entry point.</param>
        protected virtual void EnterData<T>(T data)
        {
            TriggerInput<T>(data);
        }

        /// <summary>
        /// Called when the project exit point is signalled.
        /// </summary>
        protected virtual void Exit()
        {
            // Signalling the exit point fires the outer ExitPoint socket.
            TriggerSocket(ExitPoint);
        }

        /// <summary>
        /// Called when the project exit point is signalled and passes the supplied data along.
        /// </summary>
        /// <typeparam name="T">The type of the passed data.</typeparam>
        /// <param name="data">The data passed to the exit point.</param>
        protected virtual void ExitData<T>(T data)
        {
            TriggerSocket<T>(ExitPoint, data);
        }

        /// <summary>
        /// Gets the <see cref="InterruptManager"/> which handles breakpoints and stepping for this feature.
        /// </summary>
        [Browsable(false)]
        public IInterruptManager InterruptManager
        {
            get
            {
                return m_interruptManager;
            }
        }

        /// <summary>
        /// Gets an <see cref="IThreadWaitingRoom"/> that is to be associated with the supplied
        /// <paramref name="interruptible"/>.
        /// </summary>
        /// <param name="interruptible">The <see cref="IInterruptible"/> to register the waiting room with.</param>
        /// <returns>A new <see cref="IThreadWaitingRoom"/>.</returns>
        public IThreadWaitingRoom CreateWaitingRoom(IInterruptible interruptible)
        {
            return new ThreadWaitingRoom(interruptible);
        }

        /// <summary>
        /// Gets a value indicating whether interrupt testing is disabled.
        /// </summary>
        [Browsable(false)]
        public bool InterruptTestingDisabled
        {
            get
            {
                // Reads a flag shared by all interrupt managers, not the state of this project.
                return DALLETRA.TransformFramework.InterruptManager.AllDisabled;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the project and all its child features should be secured from interruption.
        /// </summary>
        [Browsable(false)]
        public bool Secured
        {
            get
            {
                // Password protection forces the project to count as secured even when m_secured
                // is false.
                return m_secured || IsPasswordProtected();
            }
            set
            {
                m_secured = value;
            }
        }

        /// <summary>
        /// Secures this projects interrupt facilitators and the interrupt facilitators of its internal features.
        /// </summary>
        /// <param name="secured"><c>true</c> to secure interrupt facilitators, <c>false</c> otherwise.</param>
        public override void SecureInterruptFacilitators(bool secured)
        {
            // An unsatisfied password lock keeps child interrupt facilitators secured whatever the
            // caller asks.
            base.SecureInterruptFacilitators(secured || IsPasswordProtected());
        }

        /// <summary>
        /// Adds the default sockets that a newly instantiated feature should have.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            // The exit point is created and added before it is stored, because ExitPoint rejects
            // null.
            ISocket exitPoint = CreateExitPoint("Exit");
            AddSocket(exitPoint);
            ExitPoint = exitPoint;
        }

        /// <summary>
        /// Adds the default plugs that a newly instantiated feature should have.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            // The entry point is created and added before it is stored, because EntryPoint rejects
            // null.
            IPlug entryPoint = CreateEntryPoint("Entry");
            AddPlug(entryPoint);
            EntryPoint = entryPoint;
        }

        /// <summary>
        /// Creates the entry point.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>An <see cref="IPlug"/>.</returns>
        protected abstract IPlug CreateEntryPoint(string name);

        /// <summary>
        /// Creates the exit point.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>An <see cref="ISocket"/>.</returns>
        protected abstract ISocket CreateExitPoint(string name);

        /// <summary>
        /// Determines if a connector can be removed or not. The entry and exit points of the project are never removable.
        /// </summary>
        /// <param name="connector">An <see cref="IConnector"/>.</param>
        /// <returns>Returns true is the connector is removable otherwise false.</returns>
        protected override bool CanRemove(IConnector connector)
        {
            // The entry and exit sockets are always available so we can't remove them.
            if (connector == EntryPoint || connector == ExitPoint)
            {
                // The entry and exit points are fixed for the project's lifetime, so removing them
                // is refused here before the base class is asked.
                return false;
            }
            return base.CanRemove(connector);
        }

        /// <summary>
        /// Gets the entry point for the project.
        /// </summary>
        [Browsable(false)]
        public IPlug EntryPoint
        {
            get
            {
                return m_entryPoint;
            }
            private set
            {
                // A null entry point is rejected here, so once it has been set it is never null.
                ArgumentValidator.CheckForNullReference(value, "value");
                m_entryPoint = value;
            }
        }

        /// <summary>
        /// Gets the exit point for the project.
        /// </summary>
        [Browsable(false)]
        public ISocket ExitPoint
        {
            get
            {
                return m_exitPoint;
            }
            private set
            {
                // A null exit point is rejected here, so once it has been set it is never null.
                ArgumentValidator.CheckForNullReference(value, "value");
                m_exitPoint = value;
            }
        }

        /// <summary>
        /// Gets the inner connector for a given proxy connector. Proxy connectors map connector on the inside of the implementing
        /// feature group with connectors on the outside.
        /// </summary>
        /// <param name="proxy">The external version of the connector.</param>
        /// <returns>The internal version of the connector.</returns>
        public override IConnector GetUnderlyingConnector(IConnector proxy)
        {
            // The outer EntryPoint maps to the inner Input, and the outer ExitPoint maps to the
            // inner Output. GetProxyConnector performs the reverse mapping.
            if (proxy == this.EntryPoint)
            {
                return this.Input;
            }
            if (proxy == this.ExitPoint)
            {
                return this.Output;
            }
            return base.GetUnderlyingConnector(proxy);
        }

        /// <summary>
        /// Gets the proxy connector for a given inner connector. Proxy connectors map connector on the inside of the implementing
        /// feature group with connectors on the outside.
        /// </summary>
        /// <param name="inner">The internal version of the connector.</param>
        /// <returns>The external version of the connector.</returns>
        public override IConnector GetProxyConnector(IConnector inner)
        {
            if (inner == this.Input)
            {
                return this.EntryPoint;
            }
            if (inner == this.Output)
            {
                return this.ExitPoint;
            }
            return base.GetProxyConnector(inner);
        }

        /// <summary>
        /// Gets or sets the <see cref="ICallbackRelayer"/> for the project which is used to expose run commands to clients for
        /// use with the <see cref="FeatureActionGroup"/> class.
        /// </summary>
        [StateSignature(false)]
        [Browsable(false)]
        public ICallbackRelayer CallbackRelayer
        {
            get
            {
                // The relayer is not serialized, so after deserialization it is fetched again
                // lazily on first use.
                if (m_callbackRelayer == null)
                {
                    m_callbackRelayer = GetCallbackRelayer();
                }
                return m_callbackRelayer;
            }
            set
            {
                m_callbackRelayer = value;
            }
        }

        #region Password protection features

        /// <summary>
        /// Adds a feature to the project.
        /// </summary>
        /// <param name="feature">The <see cref="IFeature"/> representing the feature to add.</param>
        /// <returns>Returns true if the feature was successfully added, otherwise false.</returns>
        public override bool Add(IFeature feature)
        {
            // The password is checked before the base call. If the check fails, the feature is not
            // added and the result is false.
            return TestPassword() && base.Add(feature);
        }

        /// <summary>
        /// Removes a feature from the project.
        /// </summary>
        /// <param name="feature">The <see cref="IFeature"/> representing the feature to remove.</param>
        /// <returns>Returns true if the feature was successfully removed, otherwise false.</returns>
        public override bool Remove(IFeature feature)
        {
            // The password is checked before the base call. If the check fails, nothing is removed
            // and the result is false.
            return TestPassword() && base.Remove(feature);
        }

        /// <summary>
        /// Clears all the features from the project.
        /// </summary>
        public override void Clear()
        {
            // A locked project returns null from GetFeatures, so Clear removes nothing. Each
            // Remove checks the password again.
            IFeature[] features = GetFeatures();
            if (features != null)
            {
                foreach (IFeature feature in features)
                {
                    Remove(feature);
                }
            }
        }

        /// <summary>
        /// Gets the inner features of this instance.
        /// </summary>
        /// <returns>An array of <see cref="IFeature"/>.</returns>
        public override IFeature[] GetFeatures()
        {
            // Returns null rather than an empty array while the project is locked.
            return TestPassword() ? base.GetFeatures() : null;
        }

        /// <summary>
        /// Gets a specific feature contained within this instance.
        /// </summary>
        /// <param name="name">The name of the feature to get.</param>
        /// <returns>An <see cref="IFeature"/> or <c>null</c> if a feature was not found with the supplied name.</returns>
        public override IFeature GetFeature(string name)
        {
            // Returns null while the project is locked, just as when no feature has that name.
            return TestPassword() ? base.GetFeature(name) : null;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is password protected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is password protected; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        [LocalizedCategory(typeof(TextResources), "Category_Security")]
        [LocalizedDescription(typeof(TextResources), "LD_ProjectBase_PasswordSet")]
        public bool PasswordSet
        {
            get
            {
                return m_ownerPassword.PasswordSet;
            }
        }

        /// <summary>
        /// Sets the new password.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <param name="oldPassword">The old password.</param>
        /// <returns>
        /// Returns <c>true</c> if the supplied <paramref name="newPassword"/> and <paramref name="oldPassword"/> are deemed to pass
        /// the project's password protection, otherwise returns <c>false</c>.
        /// </returns>
        public bool SetPassword(SecureString newPassword, SecureString oldPassword)
        {
            // The lock state is captured before the change, because m_ownerPassword.SetPassword
            // alters what HasBeenUnlocked would report.
            bool initiallyUnlocked = HasBeenUnlocked;
            bool successfullySuppliedCorrectPassword = m_ownerPassword.SetPassword(newPassword, oldPassword);
            if (successfullySuppliedCorrectPassword)
            {
                // The new password becomes the client's cached password, so later TestPassword
                // calls succeed without prompting.
                m_secureClientPassword = newPassword;
                // The unlock event is raised only on a transition from locked to unlocked. An
                // already unlocked client that changes its password raises no event.
                if (!initiallyUnlocked)
                {
                    OnCorrectPasswordSupplied(EventArgs.Empty);
                }
            }
            return successfullySuppliedCorrectPassword;
        }

        /// <summary>
        /// Tests the supplied password against the set password for the project.
        /// </summary>
        /// <param name="password">The password to test.</param>
        /// <returns>Returns <c>true</c> if the supplied <paramref name="password"/> is deemed to pass
        /// the project's password protection, otherwise returns <c>false</c>.</returns>
        public bool TestPassword(SecureString password)
        {
            return m_ownerPassword.TestPassword(password);
        }
        #endregion

        #region IPasswordRequester Members

        /// <summary>
        /// Gets the name of the requester.
        /// </summary>
        /// <value>The name of the requester.</value>
        [StateSignature(false)]
        [Browsable(false)]
        public string RequesterName
        {
            get
            {
                return GetHierarchicalName().ToString();
            }
        }

        /// <summary>
        /// Sets the password provider for this instance.
        /// </summary>
        /// <param name="provider">The <see cref="IPasswordProvider"/> to use.</param>
        public void SetPasswordProvider(IPasswordProvider provider)
        {
            // The provider is replaced under SyncLock so it does not race with the lazy lookup in
            // GetPasswordProvider.
            lock (SyncLock)
            {
                m_passwordProvider = provider;
            }
        }

        /// <summary>
        /// Gets the password provider for a requester to use. This may be overridden by the feature itself or found by searching.
        /// The search is confined to the feature hierarchy above the requester.
        /// </summary>
        /// <returns>The <see cref="IPasswordProvider"/>.</returns>
        public IPasswordProvider GetPasswordProvider()
        {
            lock (SyncLock)
            {
                if (m_passwordProvider == null)
                {
                    // When no provider has been set, the nearest IPasswordRequester above this
                    // project supplies one. The result is cached, so later searches are skipped.
                    IPasswordRequester parentWithProvider = FindInFeatureHierarchy<IPasswordRequester>(Parent);
                    if (parentWithProvider != null)
                    {
                        m_passwordProvider = parentWithProvider.GetPasswordProvider();
                    }
                }
                // Returns null when neither this project nor any ancestor has a provider.
                return m_passwordProvider;
            }
        }

        /// <summary>
        /// Called when a correct password has been supplied.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected virtual void OnCorrectPasswordSupplied(EventArgs e)
        {
            // The flag must be set before Secured is read, so that Secured no longer reports
            // protection from the password alone.
            m_correctPasswordSupplied = true;
            bool secured = Secured;
            // Breakpoints are enabled only when the project is not secured.
            EnableInterruptManager(!secured);
            SecureInterruptFacilitators(secured);
            RaiseEvent(PasswordRequesterEvent.CorrectPasswordSupplied, e);
        }

        /// <summary>
        /// Called when an incorrect password has been supplied.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected virtual void OnIncorrectPasswordSupplied(EventArgs e)
        {
            RaiseEvent(PasswordRequesterEvent.IncorrectPasswordSupplied, e);
        }

        private void RaiseEvent(PasswordRequesterEvent eventKey, EventArgs e)
        {
            lock (SyncLock)
            {
                // Subscribers are notified while SyncLock is held.
                m_publisher.Fire(eventKey, this, e);
            }
        }

        /// <summary>
        /// Subscribes the specified <paramref name="subscriber"/> to receive events for a given <paramref name="eventKey"/>.
        /// </summary>
        /// <param name="eventKey">The event key.</param>
        /// <param name="subscriber">The subscriber.</param>
        public void Subscribe(PasswordRequesterEvent eventKey, IKeyedEventSubscriber<PasswordRequesterEvent> subscriber)
        {
            m_publisher.Subscribe(eventKey, subscriber);
        }

        /// <summary>
        /// Unsubscribes the specified <paramref name="subscriber"/> from receiving events for a given <paramref name="eventKey"/>.
        /// </summary>
        /// <param name="eventKey">The event key.</param>
        /// <param name="subscriber">The subscriber.</param>
        public void Unsubscribe(PasswordRequesterEvent eventKey, IKeyedEventSubscriber<PasswordRequesterEvent> subscriber)
        {
            m_publisher.Unsubscribe(eventKey, subscriber);
        }

        /// <summary>
        /// Determines whether the publisher supports the specified event.
        /// </summary>
        /// <param name="eventKey">The event key.</param>
        /// <returns>
        /// <c>true</c> if the publisher supports the specified event; otherwise, <c>false</c>.
        /// </returns>
        public bool SupportsEvent(PasswordRequesterEvent eventKey)
        {
            return m_publisher.SupportsEvent(eventKey);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the project should be password protected.
        /// </summary>
        /// <value><c>true</c> if the project should be password protected; otherwise, <c>false</c>.</value>
        [DefaultValue(false)]
        [LocalizedCategory(typeof(TextResources), "Category_Security")]
        [LocalizedDescription(typeof(TextResources), "LD_ProjectBase_Protect")]
        public bool Protect
        {
            get
            {
                return m_protect;
            }
            set
            {
                // TestPassword(true) asks for the password even while Protect is false, so turning
                // Protect on or off needs the owner password. Without it the value stays as it
                // was.
                if (TestPassword(true))
                {
                    m_protect = value;
                }
            }
        }
        #endregion


        private void EnableInterruptManager(bool enabled)
        {
            m_interruptManager.Enabled = enabled;
        }

        /// <summary>
        /// Determines whether the client has provided the correct access credentials for this element. This may involve RPC calls back to the client.
        /// This method is regarded as privileged and thus cannot be overridden; it is also the only means of determining whether access is allowed.
        /// </summary>
        /// <returns>Returns true if the access should be allowed, otherwise false.</returns>
        public bool TestPassword()
        {
            return TestPassword(false);
        }

        /// <summary>
        /// With ignoreProtect set, a set password is enforced even if Protect is false.
        /// </summary>
        private bool TestPassword(bool ignoreProtect)
        {
            lock (SyncLock)
            {
                // When the project is not protected, access is granted without consulting any
                // provider.
                bool success = !IsPasswordProtected(ignoreProtect);
                if (!success)
                {
                    IPasswordProvider passwordProvider = GetPasswordProvider();
                    if (m_secureClientPassword == null)
                    {
                        success = AcquireAndTestClientPassword(passwordProvider);
                    }
                    else
                    {
                        // The cached client password is tried first. The provider is prompted only
                        // if the cached password no longer matches, for example after the owner
                        // password changes.
                        success = TestPassword(m_secureClientPassword) || AcquireAndTestClientPassword(passwordProvider);
                    }
                }
                return success;
            }
        }

        /// <summary>
        /// Returns false when there is no provider or the prompt is cancelled. In both cases no
        /// event is raised and the cached password is kept.
        /// </summary>
        private bool AcquireAndTestClientPassword(IPasswordProvider passwordProvider)
        {
            bool unhandled = false;
            if (passwordProvider != null)
            {
                bool cancelled;
                SecureString password = passwordProvider.GetPassword(this, out cancelled);
                if (!cancelled)
                {
                    // A wrong password is cached too, so the next TestPassword tries it, fails and
                    // prompts again.
                    m_secureClientPassword = password;

                    unhandled = TestPassword(password);
                    if (unhandled)
                    {
                        OnCorrectPasswordSupplied(EventArgs.Empty);
                    }
                    else
                    {
                        OnIncorrectPasswordSupplied(EventArgs.Empty);
                    }
                }
            }
            return unhandled;
        }

        /// <summary>
        /// True only when a password is set and the cached client password still matches it.
        /// </summary>
        private bool HasBeenUnlocked
        {
            get
            {
                return PasswordSet && m_secureClientPassword != null && TestPassword(m_secureClientPassword);
            }
        }

        #region Serialization
        /// <summary>
        /// Removes the correctly supplied password on deserialization for all types of serialization other than remoting and cloning.
        /// In this way a server engine is always protected and must be unlocked after deserialization.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        protected override void OnInstanceDeserialization(StreamingContext context)
        {
            base.OnInstanceDeserialization(context);

            // Remoting and cloning keep the unlocked state within the same session. Any other
            // context, such as a file, must be unlocked again.
            if (context.State != StreamingContextStates.Remoting && context.State != StreamingContextStates.Clone)
            {
                m_correctPasswordSupplied = false;
            }

            var streamingContextStates = context.State;
            // Loading from a file or persistence store drops the plain secured flag; only password
            // protection survives.
            if (streamingContextStates.HasFlag(StreamingContextStates.File) ||
                streamingContextStates.HasFlag(StreamingContextStates.Persistence))
            {
                m_secured = false;
            }

            // Interrupts are re-enabled only when the project is neither secured nor protected.
            EnableInterruptManager(!Secured);
        }

        /// <summary>
        /// Raises the <see cref="IDeserializationCallback.OnDeserialization"/> event.
        /// </summary>
        /// <param name="sender">The source of the deserialization event.</param>
        /// <remarks>Secures interrupt services on the project and all child features when the project is password protected.</remarks>
        public void OnDeserialization(object sender)
        {
            // This runs after the whole object graph has been deserialized, so the child features
            // can be secured at this point.
            if (IsPasswordProtected())
            {
                SecureInterruptFacilitators(true);
            }
        }
        #endregion

        private bool IsPasswordProtected()
        {
            return IsPasswordProtected(false);
        }

        private bool IsPasswordProtected(bool ignoreProtect)
        {
            // Protected means the owner has not yet been accepted in this session, a password
            // exists, and protection applies. Protection applies when Protect is on, or always
            // when ignoreProtect is true.
            return !m_correctPasswordSupplied && PasswordSet && (ignoreProtect || Protect);
        }
    }
}

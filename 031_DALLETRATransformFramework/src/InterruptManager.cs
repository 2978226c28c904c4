using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;


namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// Intervenes in the processing of registered components, by blocking or releasing them to continue processing.
    /// </summary>
    [Serializable]
    public class InterruptManager : SyncCoordinator, IInterruptManager, IDebuggable, IThreadDebuggable, IKeyedEventSubscriber<InterruptibleEvent>
    {
        #region Fields

        /// <summary>
        /// Shared by all managers in the process. Every access locks on the list itself.
        /// </summary>
        private static List<IInterruptManager> s_registeredManagers;

        [NonSerialized]
        private Dictionary<IInterruptible, IInterruptBehaviour> m_register;

        [NonSerialized]
        private bool m_paused;

        #endregion Fields


        #region Initialisation

        /// <summary>
        /// Managers start globally enabled; AllDisabled must be set explicitly to switch them all
        /// off.
        /// </summary>
        static InterruptManager()
        {
            s_registeredManagers = new List<IInterruptManager>();

            AllDisabled = false;
        }

        #endregion Initialisation


        #region Static

        /// <summary>
        /// Fires when an interruptible is blocked.
        /// </summary>
        public static event EventHandler<EventArgs<InterruptibleEventInfo>> InterruptBlocked;

        /// <summary>
        /// Fires when an interruptible is released.
        /// </summary>
        public static event EventHandler<EventArgs<InterruptibleEventInfo>> InterruptReleased;


        /// <summary>
        /// Kill switch that can disable all managers globally.
        /// </summary>
        public static bool AllDisabled { get; set; }


        /// <summary>
        /// Registers manager so that it can be informed of debugging functions such as pauses and steps.
        /// </summary>
        public static void Register(IInterruptManager manager)
        {
            // A null manager is ignored rather than stored, so the broadcast loops never call a
            // null entry.
            if (manager == null)
            {
                return;
            }

            lock (s_registeredManagers)
            {
                // Adding a manager twice has no effect, so one broadcast reaches each manager
                // once.
                if (!s_registeredManagers.Contains(manager))
                {
                    s_registeredManagers.Add(manager);
                }
            }
        }

        /// <summary>
        /// Deregisters manager.
        /// </summary>
        public static void Deregister(IInterruptManager manager)
        {
            lock (s_registeredManagers)
            {
                s_registeredManagers.Remove(manager);
            }
        }

        /// <summary>
        /// Deregisters all managers.
        /// </summary>
        public static void Clear()
        {
            lock (s_registeredManagers)
            {
                s_registeredManagers.Clear();
            }
        }

        /// <summary>
        /// Gets a list of the currently registered managers.
        /// </summary>
        protected static IInterruptManager[] GetRegisteredManagers()
        {
            IInterruptManager[] managers;

            lock (s_registeredManagers)
            {
                // A snapshot is taken, so broadcasts run outside the lock. A manager may register
                // or deregister during a broadcast without changing the loop.
                managers = s_registeredManagers.ToArray();
            }

            return managers;
        }


        /// <summary>
        /// Pauses all managers.
        /// Enforces a debugging pause.
        /// </summary>
        public static void PauseAll()
        {
            // Pause only sets a flag. Blocking happens later, when a component next reaches Test.
            foreach (IInterruptManager manager in GetRegisteredManagers())
            {
                manager.Pause();
            }
        }

        /// <summary>
        /// Steps all managers.
        /// Enforces a auto pause prior to next eligible interrupt point.
        /// </summary>
        public static void StepAll()
        {
            foreach (IInterruptManager manager in GetRegisteredManagers())
            {
                manager.Step();
            }
        }

        /// <summary>
        /// Steps interruptible, on all managers registered for it.
        /// </summary>
        public static void StepAll(IInterruptible interruptible)
        {
            foreach (IInterruptManager manager in GetRegisteredManagers())
            {
                // Each manager ignores components that are not registered with it, so this call is
                // harmless for the other managers.
                manager.Step(interruptible);
            }
        }

        /// <summary>
        /// Steps interruptible, on all managers registered for it.
        /// </summary>
        public static void StepAll(IInterruptible interruptible, int threadId)
        {
            foreach (IInterruptManager manager in GetRegisteredManagers())
            {
                manager.Step(interruptible, threadId);
            }
        }


        /// <summary>
        /// Resumes all managers.
        /// Removes debugging pause.
        /// </summary>
        public static void ResumeAll()
        {
            foreach (IInterruptManager manager in GetRegisteredManagers())
            {
                manager.Resume();
            }
        }

        /// <summary>
        /// Resumes interruptible, on all managers registered for it.
        /// </summary>
        public static void ResumeAll(IInterruptible interruptible)
        {
            foreach (IInterruptManager manager in GetRegisteredManagers())
            {
                manager.Resume(interruptible);
            }
        }

        /// <summary>
        /// Resumes all interruptibles with the specified thread ID, on all managers registered for it.
        /// </summary>
        public static void ResumeAll(IInterruptible interruptible, int threadId)
        {
            foreach (IInterruptManager manager in GetRegisteredManagers())
            {
                manager.Resume(interruptible, threadId);
            }
        }

        #endregion Static


        #region Constructors

        public InterruptManager()
        {
            // A new manager starts enabled. Its register and pause flag are set up in
            // InitialiseNonSerialisedState.
            this.Enabled = true;
        }


        /// <summary>
        /// Runs for new and deserialised instances alike. The register and pause state are not
        /// serialised, so a deserialised manager starts unpaused with no registrations.
        /// </summary>
        protected override void InitialiseNonSerialisedState()
        {
            base.InitialiseNonSerialisedState();

            m_paused = false;

            m_register = new Dictionary<IInterruptible, IInterruptBehaviour>();
        }

        #endregion Constructors


        #region IInterruptManager Members

        protected bool IsRegistered(IInterruptible interruptible)
        {
            lock (m_register)
            {
                return m_register.ContainsKey(interruptible);
            }
        }

        /// <summary>
        /// Gets and sets whether or not the manager is enabled.
        /// If set to false, does not block.
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Registers interruptible, with this manager.
        /// </summary>
        public void Register(IInterruptible interruptible)
        {
            lock (m_register)
            {
                // Registering a component twice keeps its current behaviour and does not subscribe
                // it a second time.
                if (!m_register.ContainsKey(interruptible))
                {
                    // The component's own behaviour is recorded at registration; later changes go
                    // through SetBehaviour.
                    m_register.Add(interruptible, interruptible.InterruptBehaviour);

                    // Subscribing to Block and Release lets OnEvent raise the static
                    // InterruptBlocked and InterruptReleased events.
                    interruptible.Subscribe(InterruptibleEvent.Block, this);
                    interruptible.Subscribe(InterruptibleEvent.Release, this);
                }
            }
        }

        /// <summary>
        /// Deregisters interruptible, from this manager.
        /// </summary>
        public void Deregister(IInterruptible interruptible)
        {
            lock (m_register)
            {
                // Both unsubscribes run even when the component was not registered.
                m_register.Remove(interruptible);

                interruptible.Unsubscribe(InterruptibleEvent.Block, this);
                interruptible.Unsubscribe(InterruptibleEvent.Release, this);
            }
        }

        /// <summary>
        /// Gets a list of the currently registered interruptibles.
        /// </summary>
        internal IInterruptible[] GetRegisteredInterruptibles()
        {
            IInterruptible[] interruptibles;

            lock (m_register)
            {
                interruptibles = m_register.Keys.ToArray();
            }

            return interruptibles;
        }

        /// <summary>
        /// Sets an interrupt behaviour to a previously registered interruptible.
        /// </summary>
        public virtual void SetBehaviour(IInterruptible interruptible, IInterruptBehaviour behaviour)
        {
            lock (m_register)
            {
                // Behaviours are set only for registered components; other components are left
                // unregistered.
                if (m_register.ContainsKey(interruptible))
                {
                    m_register[interruptible] = behaviour;
                }
            }
        }

        /// <summary>
        /// Gets the interrupt behaviour for a previously registered interruptible.
        /// </summary>
        public virtual IInterruptBehaviour GetBehaviour(IInterruptible interruptible)
        {
            lock (m_register)
            {
                // A disabled manager reports no behaviour for any component.
                // TestInterruptBehaviour treats that as a release.
                if (this.Enabled &&
                    m_register.ContainsKey(interruptible))
                {
                    return m_register[interruptible];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the list of interruptible/behaviours pairs for which behaviours are currently set.
        /// </summary>
        public virtual KeyValuePair<IInterruptible, IInterruptBehaviour>[] GetBehaviours()
        {
            if (this.Enabled)
            {
                lock (m_register)
                {
                    // Entries whose behaviour is null are left out, so only components with an
                    // active behaviour are listed.
                    return m_register.Where(kvp => kvp.Value != null).ToArray();
                }
            }
            else
            {
                // A disabled manager reports an empty array, never null.
                return new KeyValuePair<IInterruptible, IInterruptBehaviour>[] {};
            }
        }

        /// <summary>
        /// Tests the interruptible for interrupt points that can be identified by the specified data, and possibly pauses or releases it.
        /// </summary>
        public void Test<T>(IInterruptible interruptible, T data)
        {
            // Unregistered components return at once, with neither a block nor a release.
            if (!IsRegistered(interruptible))
            {
                return;
            }

            lock (SyncLock)
            {
                // When disabled, the component is released for the calling thread, so it never
                // stays blocked.
                if (!AllDisabled &&
                    this.Enabled)
                {
                    // While paused, every registered component blocks without consulting its
                    // behaviour.
                    if (m_paused)
                    {
                        interruptible.Block();
                    }
                    else
                    {
                        this.TestInterruptBehaviour(interruptible, data);
                    }
                }
                else
                {
                    interruptible.Release(System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        /// <summary>
        /// Tests the interruptible for unlimited interrupt points, and possibly pauses or releases it.
        /// </summary>
        public void Test(IInterruptible interruptible)
        {
            if (!IsRegistered(interruptible))
            {
                return;
            }

            lock (SyncLock)
            {
                if (!AllDisabled &&
                    this.Enabled)
                {
                    if (m_paused)
                    {
                        interruptible.Block();
                    }
                    else
                    {
                        this.TestInterruptBehaviour(interruptible);
                    }
                }
                else
                {
                    interruptible.Release(System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        #endregion IInterruptManager Members


        #region IDebuggable Members

        /// <summary>
        /// Sets currently registered interruptibles to pause at the next subsequent interrupt point.
        /// </summary>
        public virtual void Pause()
        {
            lock (SyncLock)
            {
                m_paused = true;
            }
        }

        /// <summary>
        /// Releases processing and pauses at the next subsequent interrupt point.
        /// </summary>
        public virtual void Step()
        {
            lock (SyncLock)
            {
                // Sets the pause flag before releasing, so each released component blocks again at
                // its next interrupt point.
                m_paused = true;

                this.ReleaseEach();
            }
        }

        /// <summary>
        /// Releases processing and pauses at the next subsequent interrupt point.
        /// </summary>
        /// <param name="interruptible">An interruptible registered with this manager.</param>
        public virtual void Step(IInterruptible interruptible)
        {
            if (!IsRegistered(interruptible))
            {
                return;
            }

            lock (SyncLock)
            {
                // Only this component is released. The manager-wide flag still pauses all
                // components at their next Test.
                m_paused = true;

                interruptible.Release();
            }
        }

        /// <summary>
        /// Releases processing for all registered interruptibles thread with the specified thread ID and pauses at the next subsequent interrupt point.
        /// </summary>
        /// <param name="interruptible">An interruptible registered with this manager.</param>
        public virtual void Step(IInterruptible interruptible, int threadId)
        {
            if (!IsRegistered(interruptible))
            {
                return;
            }

            lock (SyncLock)
            {
                m_paused = true;

                // Releases only the given thread of the component. The pause flag still stops it
                // at its next interrupt point.
                interruptible.Release(threadId);
            }
        }


        /// <summary>
        /// Resumes normal processing for currently registered interruptibles.
        /// Limits to specified interrupt behaviour.
        /// </summary>
        public virtual void Resume()
        {
            lock (SyncLock)
            {
                // Clears the flag before releasing, so released components run on instead of
                // blocking again at once.
                m_paused = false;

                this.ReleaseEach();
            }
        }

        /// <summary>
        /// Resumes normal processing for a single, registered interruptible.
        /// </summary>
        /// <param name="interruptible">An interruptible registered with this manager.</param>
        public virtual void Resume(IInterruptible interruptible)
        {
            lock (SyncLock)
            {
                // Unlike the Step overloads, the pause is cleared here even when the component is
                // not registered.
                if (this.IsRegistered(interruptible))
                {
                    interruptible.Release();
                }

                m_paused = false;
            }
        }

        /// <summary>
        /// Resumes normal processing for a single, registered interruptible with the specified thread ID.
        /// </summary>
        /// <param name="interruptible">An interruptible registered with this manager.</param>
        public virtual void Resume(IInterruptible interruptible, int threadId)
        {
            lock (SyncLock)
            {
                if (this.IsRegistered(interruptible))
                {
                    interruptible.Release(threadId);
                }

                m_paused = false;
            }
        }

        #endregion IDebuggable


        #region IInterruptibleEventSubscriber Implementation

        /// <summary>
        /// Handle an event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The EventArgs for the event.</param>
        public void OnEvent(object sender, KeyedEventArgs<InterruptibleEvent> args)
        {
            IHierarchicalComponent component;
            EventArgs<int> threadIdEventArgs;
            int threadId;
            EventHandler<EventArgs<InterruptibleEventInfo>> eventHandler;

            // A sender that is not an IHierarchicalComponent raises no static event.
            component = sender as IHierarchicalComponent;

            threadIdEventArgs = args.InnerEventArgs as EventArgs<int>;
            // The inner event args are expected to carry the thread id as EventArgs<int>.
            threadId = threadIdEventArgs.Data;

            if (component != null)
            {
                switch (args.Key)
                {
                    case InterruptibleEvent.Block:
                        // Only Block and Release keys map to static events; any other key is
                        // ignored.
                        eventHandler = InterruptBlocked;
                        break;
                    case InterruptibleEvent.Release:
                        eventHandler = InterruptReleased;
                        break;
                    default:
                        eventHandler = null;
                        break;
                }

                if (eventHandler != null)
                {
                    InterruptibleEventInfo eventInfo;

                    eventInfo = new InterruptibleEventInfo();
                    eventInfo.HierarchicalComponent = component;
                    eventInfo.ThreadId = threadId;

                    // The original sender is passed on, so handlers see the component itself
                    // rather than this manager.
                    eventHandler(sender, new EventArgs<InterruptibleEventInfo>(eventInfo));
                }
            }
        }

        #endregion IInterruptibleEventSubscriber Implementation


        #region Private / Protected Methods

        /// <summary>
        /// Pulls the next test from the interrupt behaviour object belonging to the interruptible.
        /// Blocks or releases the interruptible accordingly.
        /// </summary>
        private void TestInterruptBehaviour<T>(IInterruptible interruptible, T data)
        {
            // Data overload: the behaviour decides using the supplied data.
            this.TestInterruptBehaviour<T>(interruptible, data, true);
        }

        /// <summary>
        /// Pulls the next test from the interrupt behaviour object belonging to the interruptible.
        /// Blocks or releases the interruptible accordingly.
        /// </summary>
        private void TestInterruptBehaviour(IInterruptible interruptible)
        {
            // No-data overload: testData is false, so the null data is never given to the
            // behaviour.
            this.TestInterruptBehaviour<object>(interruptible, null, false);
        }

        /// <summary>
        /// Pulls the next test from the interrupt behaviour object belonging to the interruptible.
        /// Blocks or releases the interruptible accordingly.
        /// </summary>
        private void TestInterruptBehaviour<T>(IInterruptible interruptible, T data, bool testData)
        {
            IInterruptBehaviour behaviour;
            bool expired;
            bool blocked;

            // GetBehaviour returns null when the manager is disabled or the component has no
            // behaviour; either way the component is released.
            behaviour = this.GetBehaviour(interruptible);
            if (behaviour == null)
            {
                interruptible.Release(Thread.CurrentThread.ManagedThreadId);
                return;
            }

            if (testData)
            {
                blocked = behaviour.Test<T>(data, out expired);
            }
            else
            {
                blocked = behaviour.Test(out expired);
            }

            if (blocked)
            {
                // One blocking behaviour pauses the whole manager, so every registered component
                // then blocks at its next Test until Resume or Step.
                m_paused = true;

                interruptible.Block();
            }
            else
            {
                interruptible.Release(Thread.CurrentThread.ManagedThreadId);
            }

            // Runs after the block or release, so an expiring behaviour still decides this one
            // test before it is replaced.
            RemoveBehaviourOnExpiry(interruptible, behaviour, expired);
        }

        /// <summary>
        /// Removes a behaviour from an interruptible, if it is given that the behaviour has expired.
        /// </summary>
        private void RemoveBehaviourOnExpiry(IInterruptible interruptible, IInterruptBehaviour behaviour, bool expired)
        {
            if (expired)
            {
                // The expired behaviour is replaced by its ReplacementBehaviour; a null
                // replacement leaves the component unblocked by behaviour.
                this.SetBehaviour(interruptible, behaviour.ReplacementBehaviour);
            }
        }

        private void ReleaseEach()
        {
            IInterruptible[] interruptibles;

            lock (m_register)
            {
                // The register lock is held only while copying the keys; the components
                // are released under SyncLock.
                interruptibles = m_register.Keys.ToArray();
            }

            // The copy is not changed by interruptibles added to or removed from this manager meanwhile.
            lock (SyncLock)
            {
                foreach (IInterruptible interruptible in interruptibles)
                {
                    // The overload with no thread argument is used here, unlike the
                    // thread-specific Release calls in Test.
                    interruptible.Release();
                }
            }
        }

        #endregion Private / Protected Methods
    }
}

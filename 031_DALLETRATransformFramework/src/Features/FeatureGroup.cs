using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using DALLETRA.Serialization;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// Provides an implementation of <see cref="IFeatureGroup"/> to be used as a base class for implementation.
    /// </summary>
    [Serializable]
    public abstract class FeatureGroup : AbortableConnectorHost, IFeatureGroup
    {
        /// <summary>
        /// The flag is not serialized, so a deserialized group starts as not running whatever its
        /// state was when saved.
        /// </summary>
        [NonSerialized]
        private bool m_isRunning;

        #region IActiveFeature Members

        /// <summary>
        /// Prepares the <see cref="IActiveFeature"/> instance for execution.
        /// </summary>
        public void PrepareForExecution()
        {
            // Only contained features that implement IActiveFeature are prepared. Others are
            // skipped.
            foreach (IActiveFeature feature in GetFeaturesInternal().OfType<IActiveFeature>())
            {
                feature.PrepareForExecution();
            }
        }

        /// <summary>
        /// Sets or receives an indicator that specifies whether this <see cref="IActiveFeature"/> instance is running.
        /// </summary>
        [Browsable(false)]
        [StateSignature(false)]
        public virtual bool IsRunning
        {
            get
            {
                lock (base.SyncLock)
                {
                    return m_isRunning;
                }
            }
            set
            {
                lock (base.SyncLock)
                {
                    m_isRunning = value;
                    // The children are updated while this group's SyncLock is held. A reader of
                    // IsRunning therefore never sees the group's flag changed before its children
                    // have been set.
                    foreach (IActiveFeature feature in GetFeaturesInternal().OfType<IActiveFeature>())
                    {
                        feature.IsRunning = value;
                    }
                }
            }
        }

        #endregion

        #region IRefreshable Members

        /// <summary>
        /// Refreshes this <see cref="IRefreshable"/> instance using the specified <see cref="RefreshStrategy"/>.
        /// </summary>
        public void Refresh(RefreshStrategy strategy)
        {
            Refresh(strategy, null);
        }

        /// <summary>
        /// Refreshes this <see cref="IRefreshable"/> instance using the specified <see cref="RefreshStrategy"/>. Optionally, a <see cref="Func{T,TResult}"/> can be specified to evaluate whether to proceed.
        /// </summary>
        public void Refresh(RefreshStrategy strategy, Func<bool> cancel)
        {
            var refreshables = GetFeaturesInternal().OfType<IRefreshable>();
            // Parallel.ForEach runs the contained refreshes concurrently, so the cancel delegate
            // may be called from several threads at once.
            Parallel.ForEach(refreshables, (r, s) =>
                {
                    // The cancel check runs before each component. After Break, no new components
                    // start, but refreshes already under way finish. The delegate is passed down
                    // so nested refreshes can stop early too.
                    if (cancel != null && cancel())
                    {
                        s.Break();
                        return;
                    }

                    r.Refresh(strategy, cancel);
                });
        }

        #endregion

        #region IFeatureGroup Members

        /// <summary>
        /// Adds the specified <see cref="IFeature"/> instance to this <see cref="IFeatureGroup"/>.
        /// </summary>
        /// <param name="feature">The <see cref="IFeature"/> to add.</param>
        /// <returns>
        /// <c>true</c> indicates that the <see cref="IFeature"/> instance has been added to this <see cref="IFeatureGroup"/>. <c>false</c> indicates that the <see cref="IFeature"/> instance has not been added to this <see cref="IFeatureGroup"/>.
        /// </returns>
        /// <exception cref="InvalidOperationException">Thrown if unable to add the specified <see cref="IFeatureGroup"/> instance to this <see cref="IFeatureGroup"/>.</exception>
        public abstract bool Add(IFeature feature);

        /// <summary>
        /// Gets an array of <see cref="IFeature"/> instances contained in this <see cref="IFeatureGroup"/>.
        /// </summary>
        /// <returns>
        /// An array of <see cref="IFeature"/> instances contained in this <see cref="IFeatureGroup"/>.
        /// </returns>
        public virtual IFeature[] GetFeatures()
        {
            return GetFeaturesInternal();
        }

        /// <summary>
        /// Gets an array of <see cref="IFeature"/> instances contained in this <see cref="IFeatureGroup"/>.
        /// </summary>
        /// <returns>
        /// An array of <see cref="IFeature"/> instances contained in this <see cref="IFeatureGroup"/>.
        /// </returns>
        protected abstract IFeature[] GetFeaturesInternal();

        /// <summary>
        /// Gets a <see cref="IFeature"/> instance with the specified name within this <see cref="IFeatureGroup"/>. 
        /// </summary>
        /// <param name="name">The name of the <see cref="IFeature"/> to retrieve.</param>
        /// <returns>
        /// The specified <see cref="IFeature"/> instance. Returns null if the <see cref="IFeature"/> cannot be found.
        /// </returns>
        public abstract IFeature GetFeature(string name);

        /// <summary>
        /// Removes the specified <see cref="IFeature"/> instance from within this <see cref="IFeatureGroup"/>.
        /// </summary>
        /// <param name="feature">The <see cref="IFeature"/> instance to remove.</param>
        /// <returns>
        /// <c>true</c> if the <see cref="IFeature"/> instance has been removed; otherwise <c>false</c>.
        /// </returns>
        public abstract bool Remove(IFeature feature);

        /// <summary>
        /// Clears this <see cref="IFeatureGroup"/> instance.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if this collection cannot be cleared.</exception>
        public abstract void Clear();

        #endregion

        #region IEventPublisher<FeatureGroupEvent> Members

        /// <summary>
        /// Every FeatureGroupEvent value is passed in as a key, so each one is available for
        /// subscription.
        /// </summary>
        private KeyedEventPublisher<FeatureGroupEvent> m_publisher = new KeyedEventPublisher<FeatureGroupEvent>((FeatureGroupEvent[])Enum.GetValues(typeof(FeatureGroupEvent)));

        private void RaiseEvent(FeatureGroupEvent eventKey, EventArgs e)
        {
            m_publisher.Fire(eventKey, this, e);
        }

        public void Subscribe(FeatureGroupEvent eventKey, IKeyedEventSubscriber<FeatureGroupEvent> subscriber)
        {
            m_publisher.Subscribe(eventKey, subscriber);
        }

        public void Unsubscribe(FeatureGroupEvent eventKey, IKeyedEventSubscriber<FeatureGroupEvent> subscriber)
        {
            m_publisher.Unsubscribe(eventKey, subscriber);
        }

        public bool SupportsEvent(FeatureGroupEvent eventKey)
        {
            return m_publisher.SupportsEvent(eventKey);
        }

        #endregion

        #region Events

        #region Natural

        /// <summary>
        /// Raises the <see cref="FeatureAdded"/> event.
        /// </summary>
        /// <param name="e">A <see cref="FeatureGroupEventArgs"/> containing event data.</param>
        protected virtual void OnFeatureAdded(FeatureGroupEventArgs e)
        {
            this.RaiseEvent(FeatureGroupEvent.FeatureAdded, e);
        }

        /// <summary>
        /// Raises the <see cref="FeatureRemoved"/> event.
        /// </summary>
        /// <param name="e">A <see cref="FeatureGroupEventArgs"/> containing event data.</param>
        protected virtual void OnFeatureRemoved(FeatureGroupEventArgs e)
        {
            this.RaiseEvent(FeatureGroupEvent.FeatureRemoved, e);
        }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="FeatureGroup"/>.
        /// </summary>
        protected FeatureGroup()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="FeatureGroup"/> using the specified name.
        /// </summary>
        /// <param name="name">The name of the <see cref="FeatureGroup"/>.</param>
        protected FeatureGroup(string name)
            : base(name)
        {
        }

        #endregion

        #region Abortability

        /// <summary>
        /// Performs the <see cref="AbortableConnectorHost"/> shutdown.
        /// </summary>
        public override void Abort()
        {
            // The host is aborted before its contained features.
            base.Abort();
            PerformAbortableActionOnContainedFeatures((ab) => { ab.Abort(); });
        }

        /// <summary>
        /// Performs the <see cref="AbortableConnectorHost"/> reset.
        /// </summary>
        /// <exception cref="InvalidOperationException"><see cref="AbortableConnectorHost"/> cannot reset when <see cref="IAbortable.Aborted"/> is false.</exception>
        public override void Reset()
        {
            // The base reset runs first. If it throws because the host has not been aborted, none
            // of the contained features are reset.
            base.Reset();
            PerformAbortableActionOnContainedFeatures((ab) => { ab.Reset(); });
        }

        private void PerformAbortableActionOnContainedFeatures(Action<IAbortable> action)
        {
            // The action is applied to the features in the order GetFeaturesInternal returns them.
            // Features that are not IAbortable are skipped.
            foreach (IAbortable abortable in this.GetFeaturesInternal().OfType<IAbortable>())
            {
                action(abortable);
            }
        }

        #endregion

        #region Naming

        /// <summary>
        /// Raises the <see cref="Connectable.NameChanging"/> event.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The parameters containing information related to the event.</param>
        protected override void NameChanging(IFeature sender, ValueChangingEventArgs<string> e)
        {
            base.NameChanging(sender, e);

            lock (base.SyncLock)
            {
                // Only a real rename into a name the group already holds is cancelled. A case-only
                // change such as "Reader" to "reader" compares equal and goes ahead, even though
                // Contains would find the feature itself. A null argument is let through.
                if (e != null && string.Compare(e.OriginalValue, e.NewValue, StringComparison.InvariantCultureIgnoreCase) != 0 && this.Contains(e.NewValue))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Returns a value indicating whether this instance contains the specified <see cref="IFeature"/> name.
        /// </summary>
        /// <param name="name">The name of the <see cref="IFeature"/> to verify.</param>
        protected bool Contains(string name)
        {
            // The match depends on how the derived GetFeature compares names. Any non-null result
            // counts as already present.
            return GetFeature(name) != null;
        }

        #endregion

        #region IHierarchicalComponentFinder Members

        protected override void GetHierarchicalComponents(List<IHierarchicalComponent> components, bool includeEmbeddedElements, bool includeContainedElements)
        {
            base.GetHierarchicalComponents(components, includeEmbeddedElements, includeContainedElements);

            if (includeContainedElements)
            {
                // This goes through the public virtual GetFeatures, so an override of that method
                // decides what is listed. A null result adds nothing.
                var features = GetFeatures();
                if (features != null)
                {
                    components.AddRange(features);
                }
            }
        }

        #endregion

        #region IHierarchicalComponent Members

        protected void SetParent(IFeature feature)
        {
            if (feature != null)
            {
                var parent = feature.Parent;
                if (parent != null)
                {
                    // The feature is taken out of its previous group before being re-parented, so
                    // it is never listed in two groups at once.
                    parent.Remove(feature);
                }
                feature.Parent = this;
            }
        }

        #endregion

        #region IInterruptFacilitator Members

        public void RegisterInterruptManagers()
        {
            ActionInterruptManagers(true);
        }

        public void DeregisterInterruptManagers()
        {
            ActionInterruptManagers(false);
        }

        private void ActionInterruptManagers(bool register)
        {
            // The group itself registers only when a derived type implements
            // IInterruptFacilitator. Nested groups are then handled recursively through the
            // IFeatureGroup interface.
            var f = this as IInterruptFacilitator;
            IInterruptManager interruptManager;
            if (f != null)
            {
                interruptManager = f.InterruptManager;
                if (register)
                {
                    InterruptManager.Register(interruptManager);
                }
                else
                {
                    InterruptManager.Deregister(interruptManager);
                }
            }
            var featureGroups = GetFeaturesInternal().OfType<IFeatureGroup>();
            foreach (var featureGroup in featureGroups)
            {
                if (register)
                {
                    featureGroup.RegisterInterruptManagers();
                }
                else
                {
                    featureGroup.DeregisterInterruptManagers();
                }
            }
        }

        public virtual void SecureInterruptFacilitators(bool secured)
        {
            var features = GetFeaturesInternal();
            // Direct facilitators are secured first, then each nested group applies the same value
            // to its own members. A nested group that is also a facilitator is therefore set in
            // both loops.
            foreach (var fac in features.OfType<IInterruptFacilitator>())
            {
                fac.Secured = secured;
            }
            foreach (var fg in features.OfType<IFeatureGroup>())
            {
                fg.SecureInterruptFacilitators(secured);
            }
        }

        #endregion

        #region IDispoable Members

        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        protected virtual void Dispose(bool disposing)
        {
            // Contained features are disposed only on the explicit Dispose path. With disposing
            // false, nothing is done.
            if (disposing)
            {
                var features = GetFeaturesInternal();
                foreach (var feature in features)
                {
                    // A feature that is not IDisposable gives null here, and a using block on null
                    // does nothing, so only disposable features are disposed.
                    using (feature as IDisposable) { }
                }
            }
        }

        #endregion
    }
}

using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading;
using DALLETRA.Common.Attributes;
using DALLETRA.Filters;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// Holds child features and reports busy while any child is busy; membership is guarded by
    /// locking the m_features set itself.
    /// </summary>
    [Serializable]
	[Feature(UserFacing = false)]
    public class ConfigurableFeatureGroup : ConfigurableFeatureGroupBase
    {
		#region Fields

        // A HashSet of features that are busy.
        [NonSerialized]
        private HashSet<IFeature> m_busyFeatures;

        // A hashset of the features in this group.
        [StateSignature(true)]
        private HashSet<IFeature> m_features = new HashSet<IFeature>();

		#endregion

        #region Constructors

        public ConfigurableFeatureGroup() { }
        public ConfigurableFeatureGroup(string name) : base(name) { }

		#endregion

		#region Overridden Serialization Implementation

        protected override void InitialiseNonSerialisedState()
        {
            base.InitialiseNonSerialisedState();
            // The busy set is not serialized, so it starts empty after deserialization and refills
            // only as children raise busy events.
            m_busyFeatures = new HashSet<IFeature>();
        }

        protected override void OnInstanceDeserialization(StreamingContext context)
        {
            // The base restores state first; children are then resubscribed because event
            // subscriptions are not part of the serialized state.
            base.OnInstanceDeserialization(context);

            // Resubscribe features.
            foreach (IFeature feature in m_features)
                Subscribe(feature);
        }

        #endregion

        #region Feature Collection Support

        public override bool Add(IFeature feature)
        {
            bool result;

            lock (m_features)
            {
                // A feature is accepted only once, never as its own child, only if it has no
                // parent, and only if no child already has its name.
                result = feature != null && feature != this && feature.Parent == null && !Contains(feature.Name);

                if (result)
                    m_features.Add(feature);
            }

            if (result)
            {
                // Wiring happens outside the lock, so event handlers raised here cannot deadlock
                // against other callers of m_features.
                feature.Disconnect();
				feature.Parent = this;
                Subscribe(feature);

				OnFeatureAdded(new FeatureGroupEventArgs{ Feature = feature });
            }

            return result;
        }
        
		/// <summary>
		/// Returns a snapshot, so callers can iterate or remove children while the set changes.
		/// </summary>
		protected override IFeature[] GetFeaturesInternal()
        {
            bool gotLock = false;
            IFeature[] result;

            try
            {
                Monitor.Enter(m_features, ref gotLock);
                result = m_features.ToArray();
            }
            finally
            {
                if (gotLock)
                    Monitor.Exit(m_features);
            }

            return result;
        }

        public override IFeature GetFeature(string name)
        {
            // Names are matched case-insensitively with the invariant culture, so "In" and "IN"
            // find the same feature.
            return GetFeaturesInternal().FirstOrDefault(f => String.Compare(f.Name, name, true, CultureInfo.InvariantCulture) == 0);
        }

        public override bool Remove(IFeature feature)
        {
            bool result;

            lock (m_features)
                result = m_features.Remove(feature);

            if (result)
            {
                // Only a feature that was actually in the set is detached; removing an unknown or
                // already removed feature returns false and does nothing else.
                feature.Disconnect();
                feature.Parent = null;
                Unsubscribe(feature);

                // A removed child no longer counts towards this group's busy state.
                lock (m_busyFeatures)
                {
                    m_busyFeatures.Remove(feature);
                    Busy = m_busyFeatures.Any();
                }

				OnFeatureRemoved(new FeatureGroupEventArgs{ Feature = feature });
            }

            return result;
        }

		public override void Clear()
		{
			// Iterates a snapshot, since Remove changes m_features during the loop.
			foreach (var feature in GetFeatures())
				Remove(feature);
		}
		
        #endregion

        #region Feature Event Subscription Logic

		protected virtual void Subscribe(IFeature feature)
		{
			// We need to know when child features become busy/no longer busy.
			feature.Subscribe(FeatureEvent.Busy, this);
			// Children raise busy events to this group, which the group aggregates in BusyChanged.
			feature.Subscribe(FeatureEvent.IdleChanged, this);

			// Forward this group's state events to the feature.
			// The order that these are called is important.
			Subscribe(FeatureEvent.StateChanging, feature);
			// StateChanging must be subscribed before StateChanged so the feature receives them in
			// that order.
			Subscribe(FeatureEvent.StateChanged, feature);
		}

		protected virtual void Unsubscribe(IFeature feature)
		{
			// We need to know when child features become busy/no longer busy.
			feature.Unsubscribe(FeatureEvent.Busy, this);
			feature.Unsubscribe(FeatureEvent.IdleChanged, this);

			// Stop forwarding this group's state events to the feature.
			Unsubscribe(FeatureEvent.StateChanging, feature);
			Unsubscribe(FeatureEvent.StateChanged, feature);
		}

        /// <summary>
        /// Occurs when the busy state of the feature changes.
        /// </summary>
        /// <param name="sender">The feature whose state changed.</param>
        protected override void BusyChanged(IFeature sender, EventArgs e)
        {
            // A late event from a child removed between raising and handling is dropped by the
            // Contains check below.
            base.BusyChanged(sender, e);

            // Ignore busy changed events from features that have been removed.
            if (Contains(sender))
            {
                // Maintain a list of busy features.
                lock (m_busyFeatures)
                {
                    if (sender.Busy)
                        m_busyFeatures.Add(sender);
                    else m_busyFeatures.Remove(sender);

                    // If any of the features are busy, make this busy, otherwise make this idle.
                    Busy = m_busyFeatures.Any();
                }
            }
        }

		#endregion

		#region Utility

        /// <summary>
        /// Uses Monitor.Enter with gotLock so the lock is released only if it was really taken.
        /// </summary>
        private bool Contains(IFeature feature)
        {
            bool gotLock = false;
            bool result;

            try
            {
                Monitor.Enter(m_features, ref gotLock);
                result = m_features.Contains(feature);
            }
            finally
            {
                if (gotLock)
                    Monitor.Exit(m_features);
            }

            return result;
        }

		#endregion
    }
}

/*
 * Wraps a feature group, and when one is given a feature chain, for display, and keeps the group's
 * hierarchical name current by listening for name changes on the group and each of its ancestors.
 * The constructors fix the protected state once: with no chain the model is protected, exposes no
 * underlying objects and has no Chain. A double-click passes the underlying objects to the action
 * supplied at construction, which is also handed to the inner FeatureChainViewModel. Discarding
 * removes the subscriptions made at construction and discards the inner chain model.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Cinch;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel
{
    /// <remarks>
    /// A view model to describe, and optionally wrap, a <see cref="DALLETRA.TransformFramework.Server.IFeatureGroup"/> or a <see cref="DALLETRA.TransformFramework.Features.Utilities.FeatureChain"/>. If the <see
    /// cref="GroupFeatureChainViewModel"/> wraps only a <see cref="DALLETRA.TransformFramework.Server.IFeatureGroup"/>, then the <see
    /// cref="DALLETRA.ViewModel.GroupFeatureChainViewModel.IsProtected"/> will be <see langword="true"/>. Otherwise it wraps a <see
    /// cref="DALLETRA.TransformFramework.Features.Utilities.FeatureChain"/>, and <see cref="DALLETRA.ViewModel.GroupFeatureChainViewModel.IsProtected"/> will be <see langword="false"/>.
    /// </remarks>
    public sealed class GroupFeatureChainViewModel : ViewModelBase
    {
#region Construction

        /// <summary>
        /// Called on double-click with the current underlying objects; an empty array when
        /// protected.
        /// </summary>
        private Action<object[]> m_action;
        /// <summary>
        /// One subscriber instance is kept so that the same object is passed to Unsubscribe as was
        /// passed to Subscribe.
        /// </summary>
        private FeatureEventSubscriber m_subscriber;

        internal GroupFeatureChainViewModel(Action<object[]> action, IFeatureGroup group)
            : this(action, group, true, null)
        {
            // For display when the group is protected.
        }

        internal GroupFeatureChainViewModel(Action<object[]> action, IFeatureGroup group, FeatureChain featureChain)
            : this(action, group, false, featureChain)
        {
            // For display when the group is not protected.
        }

        private GroupFeatureChainViewModel(Action<object[]> action, IFeatureGroup group, bool isProtected, FeatureChain featureChain)
        {
            // A model that is not protected needs a chain to wrap; the protected path passes null
            // on purpose.
            if ((featureChain == null) && !isProtected)
            {
                throw new InvalidOperationException("A non-protected " + GetType().Name + " must have a non-null " + typeof(FeatureChain).Name);
            }

            m_action = action;
            m_subscriber = new FeatureEventSubscriber(this);

            Group = group;
            // Ancestors are included because a parent's rename changes this group's hierarchical
            // name.
            Subscribe(group); // Includes the ancestors.

            // Derived from whether a chain was given, so a protected model never has a Chain.
            IsProtected = featureChain == null;
            Chain = (featureChain == null) ? null : new FeatureChainViewModel(m_action, featureChain);
            // Sets the initial name, which later NameChanged events refresh.
            UpdateGroupHierarchicalName();

            PerformItemActionOnDoubleClickCommand = new SimpleCommand<object, EventToCommandArgs>(PerformItemActionOnDoubleClickCommandExecuted);
        }

        /// <summary>
        /// Subscribes to the given group and all its ancestors (if any).
        /// </summary>
        private void Subscribe(IFeatureGroup group)
        {
            // Recursion walks Parent links upward and stops at the first null, so a root group
            // subscribes only itself.
            if (group != null)
            {
                group.Subscribe(FeatureEvent.NameChanged, m_subscriber);
                group = group.Parent;
                Subscribe(group);
            }
        }

        /// <summary>
        /// Mirrors Subscribe, following the Parent links as they stand at the time of the call.
        /// </summary>
        private void Unsubscribe(IFeatureGroup group)
        {
            if (group != null)
            {
                group.Unsubscribe(FeatureEvent.NameChanged, m_subscriber);
                group = group.Parent;
                Unsubscribe(group);
            }
        }

#endregion

        internal IFeatureGroup Group { get; private set; }

        private void UpdateGroupHierarchicalName()
        {
            var group = Group;
            GroupHierarchicalName = group == null ? null : group.GetHierarchicalName().ToString();
        }

        public string GroupHierarchicalName
        {
            get
            {
                return _GroupHierarchicalName;
            }
            private set
            {
                // SetProperty takes the property by expression, and change notification for
                // GroupHierarchicalName comes from that call.
                SetProperty(ref _GroupHierarchicalName, value, () => GroupHierarchicalName);
            }
        }
        private string _GroupHierarchicalName;

        public bool IsProtected
        {
            get
            {
                return _IsProtected;
            }
            private set
            {
                _IsProtected = value;
                // Keeps the Yes/No display text in step with the flag whenever the flag is set.
                IsProtectedText = value ? TextResources.Yes : TextResources.No;
            }
        }
        private bool _IsProtected;

        public string IsProtectedText
        {
            get;
            private set;
        }

        public FeatureChainViewModel Chain
        {
            get;
            private set;
        }

        public object[] UnderlyingObjects
        {
            get
            {
                var chain = Chain;
                // Returns a fresh empty array rather than null, so the action never receives null.
                return (chain == null) ? new object[] { } : chain.UnderlyingObjects;
            }
        }

        public ICommand PerformItemActionOnDoubleClickCommand
        {
            get;
            private set;
        }

        private void PerformItemActionOnDoubleClickCommandExecuted(EventToCommandArgs args)
        {
            var eventArgs = args.EventArgs as MouseButtonEventArgs;
            // Only a click count of exactly 2 runs the action; single clicks are ignored.
            if (eventArgs.ClickCount == 2)
            {
                m_action(UnderlyingObjects);
            }
        }

        /// <summary>
        /// Subscriptions end before the chain is discarded, so name events that arrive later no
        /// longer reach this model.
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();

            Unsubscribe(Group);

            var chain = Chain;
            if (chain != null)
            {
                chain.Discard();
            }
        }

        private sealed class FeatureEventSubscriber : DALLETRA.Events.IKeyedEventSubscriber<FeatureEvent>
        {
            private GroupFeatureChainViewModel m_host;

            public FeatureEventSubscriber(GroupFeatureChainViewModel host)
            {
                m_host = host;
            }

            public void OnEvent(object sender, KeyedEventArgs<FeatureEvent> args)
            {
                if (args.Key == FeatureEvent.NameChanged)
                {
                    // Routes the update through the host's Synchronise instead of running it
                    // directly in the event handler.
                    m_host.Synchronise(() =>
                    {
                        m_host.UpdateGroupHierarchicalName();
                    });
                }
            }
        }
    }
}

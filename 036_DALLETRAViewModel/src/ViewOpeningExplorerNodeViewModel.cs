/*
 * Base explorer node for a feature group. It creates one child node per feature, keeps the
 * children in step with the group's FeatureAdded and FeatureRemoved events, and shares one context
 * menu across all instances. When GetFeatures returns null, the node registers for
 * "ProjectPasswordSupplied" and fills its children later through Hydrate. OnDiscarding undoes that
 * registration and both event subscriptions. OpenSelectedFeatureGroupView asks the mediator to
 * open the view for the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.Resources;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel
{
    public abstract class ViewOpeningExplorerNodeViewModel
        : ExplorerFeatureNodeViewModel, IFeatureGroupViewOpener
    {
        #region Construction

        /// <summary>
        /// Built once in the static constructor and returned by every instance's ContextMenuSource.
        /// </summary>
        private static readonly ContextMenuProxy s_contextMenuSource;

        static ViewOpeningExplorerNodeViewModel()
        {
            s_contextMenuSource = new ContextMenuProxy();

            ICollection<MenuItemProxy> group = s_contextMenuSource.Collection;

            group.Add(new MenuItemEntry("RenameProjectComponentMenuItem"));
            group.Add(new MenuItemEntry("DeleteMenuItem"));
            group.Add(new MenuItemSeparator());
            group.Add(new MenuItemEntry("OpenExplorerNodeViewMenuItem"));
        }

        /// <summary>
        /// Constructor for MEF.
        /// </summary>
        protected ViewOpeningExplorerNodeViewModel()
        {
            // Intentionally left blank.
        }

        /// <summary>
        /// AddChildNodes(true) runs before the subscriptions, so the first children come from
        /// GetFeatures and later changes arrive through the subscriber.
        /// </summary>
        protected ViewOpeningExplorerNodeViewModel(
            IFeatureGroup group, ExplorerNodeViewModel parent, INameChanger nameChanger, IMediator mediator,
            IMessageBoxHelper helper, IPasswordPromptNegationManager promptNegationManager)
            : base(group, parent, nameChanger, mediator, helper)
        {
            m_promptNegationManager = promptNegationManager;
            m_subscriber = new FeatureGroupEventSubscriber(this);

            AddChildNodes(true);

            group.Subscribe(FeatureGroupEvent.FeatureAdded, m_subscriber);
            group.Subscribe(FeatureGroupEvent.FeatureRemoved, m_subscriber);
        }

        #endregion
        #region Model

        internal IFeatureGroup Group
        {
            // Null when the wrapped feature is not an IFeatureGroup.
            get { return this.Feature as IFeatureGroup; }
        }

        /// <summary>
        /// A null feature array means the contents are not yet available. Only the first call
        /// (true) registers Hydrate, so the call made from Hydrate (false) does not register again.
        /// A non-null array removes any waiting registration before adding the children.
        /// </summary>
        private void AddChildNodes(bool subscribeIfProtected)
        {
            IFeature[] features = this.Group.GetFeatures();

            if (features == null)
            {
                if (subscribeIfProtected)
                {
                    Mediator.RegisterHandler<IProject>("ProjectPasswordSupplied", this.Hydrate);
                }
            }
            else
            {
                Mediator.UnregisterHandler<IProject>("ProjectPasswordSupplied", this.Hydrate);

                foreach (IFeature feature in features)
                {
                    this.AddChildNode(feature);
                }
            }
        }

        /// <summary>
        /// The order of the checks matters. Projects are tested first, then configurable or
        /// input/output groups, then any other group. A configurable group that is also an
        /// IFeatureGroup therefore gets an input/output node. Only group-type children receive the
        /// prompt negation manager.
        /// </summary>
        private void AddChildNode(IFeature feature)
        {
            ExplorerNodeViewModel child;

            if (feature is IProject)
            {
                child = new ExplorerProjectNodeViewModel(feature as IProject, this, NameChanger, Mediator, Helper, m_promptNegationManager);
            }
            else if (feature is IConfigurableFeatureGroup || feature is IInputOutputGroup)
            {
                child = new ExplorerInputOutputGroupNodeViewModel(feature as IFeatureGroup, this, NameChanger, Mediator, Helper, m_promptNegationManager);
            }
            else if (feature is IFeatureGroup)
            {
                child = new ExplorerFeatureGroupNodeViewModel(feature as IFeatureGroup, this, NameChanger, Mediator, Helper, m_promptNegationManager);
            }
            else
            {
                child = new ExplorerFeatureNodeViewModel(feature, this, NameChanger, Mediator, Helper);
            }

            Children.Add(child);
        }

        private void RemoveChildNode(IFeature feature)
        {
            // Only the first child whose Model matches the feature is removed; if none matches,
            // nothing happens.
            ExplorerNodeViewModel child = Children.FirstOrDefault(n => n.Model == feature);

            if (child != null)
            {
                Children.Remove(child);

                // The child is discarded after it leaves Children so that it can drop its own
                // registrations, as OnDiscarding below does for group nodes.
                child.Discard();
            }
        }

        /// <summary>
        /// The handler fires for every supplied project password, so it acts only when the project
        /// is this node's group.
        /// </summary>
        private void Hydrate(IProject project)
        {
            if (Group == project)
            {
                Action addChildNodes = () => this.AddChildNodes(false);

                // Without a manager the children are added directly; otherwise the add runs inside
                // PerformPromptFreeOperation.
                if (m_promptNegationManager == null)
                {
                    addChildNodes();
                }
                else
                {
                    m_promptNegationManager.PerformPromptFreeOperation(addChildNodes);
                }
            }
        }

        #endregion
        #region ViewModel

        public override ContextMenuProxy ContextMenuSource
        {
            get { return s_contextMenuSource; }
        }

        public void OpenSelectedFeatureGroupView()
        {
            Mediator.NotifyColleagues<IFeatureGroup>("OpenFeatureGroupView", Group);
        }
        #endregion
        #region Destruction

        /// <summary>
        /// Hydrate is unregistered in case the node is still waiting for a password, and both
        /// events subscribed in the constructor are released on the same group.
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();

            Mediator.UnregisterHandler<IProject>("ProjectPasswordSupplied", this.Hydrate);

            IFeatureGroup fg = this.Group;
            fg.Unsubscribe(FeatureGroupEvent.FeatureAdded, m_subscriber);
            fg.Unsubscribe(FeatureGroupEvent.FeatureRemoved, m_subscriber);
        }

        #endregion

        private ViewOpeningExplorerNodeViewModel.FeatureGroupEventSubscriber m_subscriber;

        private IPasswordPromptNegationManager m_promptNegationManager;

        /// <summary>
        /// Forwards the group's add and remove events to the host node, which holds this subscriber
        /// for its lifetime.
        /// </summary>
        private class FeatureGroupEventSubscriber
            : IKeyedEventSubscriber<FeatureGroupEvent>
        {
            public FeatureGroupEventSubscriber(ViewOpeningExplorerNodeViewModel host)
            {
                m_host = host;
            }

            public void OnEvent(
                object sender, KeyedEventArgs<FeatureGroupEvent> args)
            {
                FeatureGroupEventArgs feargs = args.InnerEventArgs as FeatureGroupEventArgs;
                IFeature feature = feargs.Feature;

                // The change to Children goes through the host's Synchronise call rather than
                // running directly in the event callback. Keys other than added and removed are
                // ignored.
                m_host.Synchronise(
                    () =>
                    {
                        switch (args.Key)
                        {
                            case FeatureGroupEvent.FeatureAdded:
                                m_host.AddChildNode(feature);
                                break;
                            case FeatureGroupEvent.FeatureRemoved:
                                m_host.RemoveChildNode(feature);
                                break;
                        }
                    }
                );
            }

            private ViewOpeningExplorerNodeViewModel m_host;
        }
    }
}

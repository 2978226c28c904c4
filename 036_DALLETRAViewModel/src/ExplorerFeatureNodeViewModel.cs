/*
 * Explorer tree node for one feature model object, shown with a cog image and a fixed category
 * number. The internal constructor hooks a nested subscriber to the feature's NameChanged event,
 * and OnDiscarding removes that same subscriber. When the event fires, the subscriber runs inside
 * the host's Synchronise, raises a Name change and refreshes the parent's child view. Renames go
 * through the injected NameChanger rather than touching the feature directly. Deletion removes the
 * feature from its parent group inside an undoable transaction.
 */
using System;
using System.Windows;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.Lookup;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    public class ExplorerFeatureNodeViewModel : ExplorerNodeViewModel
    {
        #region CTOR

        /// <summary>
        /// Sets up no model and no event subscription; only the internal constructor wires the node
        /// to a feature.
        /// </summary>
        public ExplorerFeatureNodeViewModel()
        {
        }

        internal ExplorerFeatureNodeViewModel(IFeature feature, ExplorerNodeViewModel parent, INameChanger nameChanger,
            IMediator mediator, IMessageBoxHelper helper)
            : base(feature, parent, nameChanger, mediator, helper)
        {
            // The subscriber is kept in a field so that OnDiscarding can pass the same instance to
            // Unsubscribe.
            m_subscriber = new FeatureEventSubscriber(this);
            feature.Subscribe(FeatureEvent.NameChanged, m_subscriber);
        }

        #endregion

        #region Properties

        internal IFeature Feature
        {
            // Yields null when the base model is not an IFeature.
            get { return Model as IFeature; }
        }

        public override int CategorySequenceNumber
        {
            get
            {
                // Every feature node reports the same value, 100.
                return 100;
            }
        }

        public override string Name
        {
            get
            {   
                return Feature.Name;
            }
            set
            {
                // Comparing with the current name first means an unchanged value never reaches the
                // NameChanger.
                String name = Name;
                if (name != value)
                {
                    // A refused rename shows the name-in-use message only for non-blank input;
                    // null, "" or "   " is refused silently.
                    if (!NameChanger.ChangeName(Feature, value))
                    {
                        if (value != null && !String.IsNullOrEmpty(value.Trim()))
                            ShowNameInUseMessage();
                    }
                }
            }
        }

        public override string ImageName
        {
            get
            {
                return "Cog";
            }
        }
        #endregion

        #region Functions

        protected override void HighlightTarget()
        {
            IFeature feature = Feature;
            IFeatureGroup group = feature as IFeatureGroup;
            ViewOpeningExplorerNodeViewModel openingParent = Parent as ViewOpeningExplorerNodeViewModel;
            // A group view is available only when the parent is a ViewOpeningExplorerNodeViewModel
            // that has a group.
            IFeatureGroup groupView = openingParent == null ? null : openingParent.Group;
            // Without a parent view, only a feature that is itself a group opens a view (its own),
            // and no pan or zoom follows. With a parent view, the parent's group view opens and is
            // then panned to this node's model object.
            if (groupView == null)
            {
                if (group != null)
                    OpenFeatureGroupView(group);
            }
            else
            {
                OpenFeatureGroupView(groupView);
                PanAndZoomToModelObject();
            }
        }

        public override bool CanDelete
        {
            get
            {
                // A node with no parent cannot be deleted.
                return Parent != null;
            }
        }

        internal override void PerformDeletionOnModel(IUndoableActionAdder adder)
        {
            IFeature feature = Feature;
            // A feature with no parent group starts no transaction and is left in place.
            IFeatureGroup group = feature == null ? null : feature.Parent;
            if (group != null)
            {
                string actionName = string.Format(TextResources.UndoableAction_RemoveFeature, feature.Name, group.Name);
                adder.PerformOperationWithinUndoableTransaction(actionName, true, delegate
                {
                    group.Remove(feature);
                    return true;
                });
            }
        }

        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            Feature.Unsubscribe(FeatureEvent.NameChanged, m_subscriber);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Bridges keyed feature events back to the owning node through the stored host reference.
        /// </summary>
        private class FeatureEventSubscriber :IKeyedEventSubscriber<FeatureEvent>
        {
            #region CTOR

            public FeatureEventSubscriber(ExplorerFeatureNodeViewModel host)
            {
                m_host = host;
            }

            #endregion

            #region IKeyedEventSubscriber Implementation

            public void OnEvent(object sender, KeyedEventArgs<FeatureEvent> args)
            {
                // Any key other than NameChanged falls through the switch and does nothing.
                m_host.Synchronise(delegate
                {
                    switch (args.Key)
                    {
                        case FeatureEvent.NameChanged:
                            m_host.OnPropertyChanged(() => m_host.Name);
                            // The parent's child view is refreshed so it reflects the new name.
                            ExplorerNodeViewModel parent = m_host.Parent as ExplorerNodeViewModel;
                            if (parent != null)
                                parent.RefreshChildrenView();
                            break;
                    }
                });
            }

            #endregion

            #region Fields

            private ExplorerFeatureNodeViewModel m_host;

            #endregion
        }

        #endregion

        #region Fields

        private FeatureEventSubscriber m_subscriber;

        #endregion
    }
}

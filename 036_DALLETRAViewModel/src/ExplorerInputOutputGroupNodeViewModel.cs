/*
 * Builds an explorer tree node for a feature group and fills its children with connector nodes.
 * The constructor adds the group's outer input and output connectors when it is an
 * IInputOutputGroup, and its inner sockets and plugs when it is an IConfigurableFeatureGroup; a
 * group can be both. For configurable groups a nested subscriber listens for ApiChanged events.
 * Inside the host's Synchronise call, it adds nodes for new connectors and removes and discards
 * nodes for dropped ones. OnDiscarding removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    public class ExplorerInputOutputGroupNodeViewModel : ViewOpeningExplorerNodeViewModel
    {
        /// <summary>
        /// Created only for configurable groups, and kept so OnDiscarding can unsubscribe the same
        /// instance.
        /// </summary>
        private ConfigurableFeatureGroupEventSubscriber m_subscriber;

        public ExplorerInputOutputGroupNodeViewModel()
        { }

        internal ExplorerInputOutputGroupNodeViewModel(
            IFeatureGroup group, ExplorerNodeViewModel parent, INameChanger nameChanger,
            IMediator mediator, IMessageBoxHelper helper, IPasswordPromptNegationManager promptNegationManager)
            : base(group, parent, nameChanger, mediator, helper, promptNegationManager)
        {
            AddInnerConnectorNodes(group as IInputOutputGroup);
            AddInwardFacingConnectorNodes(group as IConfigurableFeatureGroup);
        }

        private void AddInnerConnectorNodes(IInputOutputGroup group)
        {
            // The constructor's cast yields null for groups that are not IInputOutputGroup, so
            // those groups get no outer input/output connector nodes.
            if (group == null)
                return;

            var inputNode = new ExplorerInputConnectorNodeViewModel(
                group.Input, this, NameChanger, Mediator, Helper);
            Children.Add(inputNode);

            var outputNode = new ExplorerOutputConnectorNodeViewModel(
                group.Output, this, NameChanger, Mediator, Helper);
            Children.Add(outputNode);
        }

        private void AddInwardFacingConnectorNodes(IConfigurableFeatureGroup group)
        {
            if (group == null)
                return;

            CreateAndAddInputNodes(group.InnerSockets);
            CreateAndAddOutputNodes(group.InnerPlugs);

            m_subscriber = new ConfigurableFeatureGroupEventSubscriber(this);
            group.Subscribe(ConfigurableGroupEvent.ApiChanged, m_subscriber);
        }

        /// <summary>
        /// Sockets without a DataType become signal input nodes and the rest become data input
        /// nodes. All signal nodes are added before all data nodes, and each set keeps the array's
        /// order. This runs both at construction and for sockets added later.
        /// </summary>
        private void CreateAndAddInputNodes(ISocket[] sockets)
        {
            var signalInputNodes = from p in sockets
                                   where p.DataType == null
                                   select new ExplorerSignalInputConnectorNodeViewModel(
                                       p, this, NameChanger, Mediator, Helper);

            var dataInputNodes = from p in sockets
                                 where p.DataType != null
                                 select new ExplorerDataInputConnectorNodeViewModel(
                                     p, this, NameChanger, Mediator, Helper);

            Add(signalInputNodes, dataInputNodes);
        }

        private void CreateAndAddOutputNodes(IPlug[] plugs)
        {
            var signalOutputNodes = from s in plugs
                                    where s.DataType == null
                                    select new ExplorerSignalOutputConnectorNodeViewModel(
                                        s, this, NameChanger, Mediator, Helper);

            var dataOutputNodes = from s in plugs
                                  where s.DataType != null
                                  select new ExplorerDataOutputConnectorNodeViewModel(
                                      s, this, NameChanger, Mediator, Helper);

            Add(signalOutputNodes, dataOutputNodes);
        }

        /// <summary>
        /// Enumerating here runs the deferred LINQ queries, so the node view models are created at
        /// this point, one per connector.
        /// </summary>
        private void Add(params IEnumerable<ExplorerNodeViewModel>[] collections)
        {
            foreach (var collection in collections)
            {
                foreach (var node in collection)
                {
                    Children.Add(node);
                }
            }
        }

        public override string ImageName => "CogInFolder";

        /// <summary>
        /// Example: one plug added and one socket removed appends a new output node to Children,
        /// then takes out the removed socket's node and discards it. Nodes are matched to removed
        /// connectors by their Model.
        /// </summary>
        private void UpdateInwardFacingConnectorNodes(ApiChangedEventArgs args)
        {
            CreateAndAddInputNodes(args.AddedSockets);
            CreateAndAddOutputNodes(args.AddedPlugs);

            var removedConnectors = args.RemovedPlugs.Cast<IConnector>().Concat(args.RemovedSockets);
            // Materialised with ToList so that Children is not changed while it is being
            // enumerated.
            var nodesToRemove = (from n in Children
                                 where removedConnectors.Contains<object>(n.Model)
                                 select n).ToList();
            foreach (var node in nodesToRemove)
            {
                Children.Remove(node);
                // Each removed node is also discarded, not just detached from the tree.
                node.Discard();
            }
        }

        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            // Uses the same condition as the subscription in AddInwardFacingConnectorNodes, so
            // only groups that were subscribed are unsubscribed.
            if (Group is IConfigurableFeatureGroup group)
                group.Unsubscribe(ConfigurableGroupEvent.ApiChanged, m_subscriber);
        }

        /// <summary>
        /// Forwards keyed group events to the host and holds a reference to it for as long as the
        /// group keeps the subscriber.
        /// </summary>
        private class ConfigurableFeatureGroupEventSubscriber : IKeyedEventSubscriber<ConfigurableGroupEvent>
        {
            private ExplorerInputOutputGroupNodeViewModel m_host;

            public ConfigurableFeatureGroupEventSubscriber(ExplorerInputOutputGroupNodeViewModel host)
            {
                m_host = host;
            }

            public void OnEvent(object sender, KeyedEventArgs<ConfigurableGroupEvent> args)
            {
                // The work runs through the host's Synchronise. Keys other than ApiChanged are
                // ignored.
                m_host.Synchronise(() =>
                {
                    switch (args.Key)
                    {
                        case ConfigurableGroupEvent.ApiChanged:
                            m_host.UpdateInwardFacingConnectorNodes(args.InnerEventArgs as ApiChangedEventArgs);
                            break;
                    }
                });
            }
        }
    }
}

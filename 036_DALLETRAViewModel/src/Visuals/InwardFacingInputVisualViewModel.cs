/*
 * View model for an inner socket visual. It copies the batch manager's InBatch state into
 * IsBatchUpdating and raises UserName change when the socket reports a UserNameChanged connector
 * event. Its position, TopLeft and ZOrder, is saved into and read back from
 * InwardFacingConnectorWorkspaceProperties, keyed by Connector. The batch and socket subscriptions
 * made in the constructor are removed in OnDiscarding before the base discarding runs.
 */
using System;
using System.Linq.Expressions;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Workspace;

namespace DALLETRA.ViewModel.Visuals
{
    public class InwardFacingInputVisualViewModel : InnerSocketVisualViewModel
    {
        internal InwardFacingInputVisualViewModel(
            ISocket socket,
            IUndoableActionAdder adder,
            IMediator mediator,
            IBatchManager manager)
            : base(socket, adder, mediator, manager)
        {
            manager.Subscribe(new EventHandler(BatchManager_InBatchChanged), false);
            
            // The subscriber must exist before Subscribe runs, because it is the object registered
            // with the socket, and it keeps a reference back to this view model.
            m_connectorSubscriber = new ConnectorEventSubscriber(this);
            Subscribe(socket); 
        }

        private void BatchManager_InBatchChanged(object sender, EventArgs e)
        {
            // The flag is re-read from the manager on each notification instead of being toggled,
            // so it always matches InBatch.
            IsBatchUpdating = this.BatchManager.InBatch;
        }

        public bool IsBatchUpdating
        {
            get
            {
                return m_isBatchUpdating;
            }
            private set
            {
                SetProperty(ref m_isBatchUpdating, value, () => IsBatchUpdating);
            }
        }

        private class ConnectorEventSubscriber
            : IKeyedEventSubscriber<ConnectorEvent>
        {
            private InwardFacingInputVisualViewModel m_host;

            public ConnectorEventSubscriber(InwardFacingInputVisualViewModel host)
            {
                m_host = host;
            }
            #region IKeyedEventSubscriber<ConnectorEvent> Members

			public void OnEvent(object sender, KeyedEventArgs<ConnectorEvent> args)
            {
                // Handling goes through the host's Synchronise; only UserNameChanged is acted on,
                // and every other key is ignored.
                m_host.Synchronise(
                    delegate()
                    {
                        ConnectorEvent key = args.Key;
                        switch (key)
                        {
                            case ConnectorEvent.UserNameChanged: m_host.OnUserNameChanged(); break;
                        }
                    }
                    );
            }
            #endregion
        }

        private void Subscribe(ISocket socket)
        {
            socket.Subscribe( ConnectorEvent.UserNameChanged, m_connectorSubscriber );
        }
        private void Unsubscribe(ISocket socket)
        {
            socket.Unsubscribe( ConnectorEvent.UserNameChanged, m_connectorSubscriber );
        }

        private void OnUserNameChanged()
        {
            // The UserName notification is raised inside BatchManager.Execute instead of directly.
            BatchManager.Execute(delegate()
            {
                OnPropertyChanged(() => UserName);
            }
            );
        }

        protected override void AddWorkspaceProperties(WorkspaceInfo wi)
        {
            // Nothing is recorded until a position has been set, so a visual that was never placed
            // adds no entry.
            if (!TopLeftSet)
            {
                return;
            }

            // An entry is added only when a configurable hosting group is found and
            // FindEquivalentOrAncestor returns something for it; otherwise the position is not
            // saved.
            IConfigurableFeatureGroup g = GetHostingGroup<IConfigurableFeatureGroup>(wi.Features);

            if (g != null)
            {
                object o = FeatureExtensions.FindEquivalentOrAncestor(g, wi.Features);

                if (o != null)
                {
                    InwardFacingConnectorWorkspaceProperties p =
                        new InwardFacingConnectorWorkspaceProperties(g, Connector);

                    p.TopLeft = TopLeft;
                    p.ZOrder = ZOrder;
                    wi.Add(p);
                }
            }
        }

        internal override bool SetProperties(IWorkspaceResolver resolver, IFeatureGroup root)
        {
            // When no properties exist for this connector, the method returns false and leaves
            // TopLeft and ZOrder unchanged.
            InwardFacingConnectorWorkspaceProperties p = resolver.GetWorkspaceProperties<InwardFacingConnectorWorkspaceProperties>(Connector);
            bool result = (p != null);

            if (result)
            {
                TopLeft = p.TopLeft;
                ZOrder = p.ZOrder;
            }

            return result;
        }

        protected override void OnDiscarding()
        {
            // The unsubscribe calls run before base discarding, while BatchManager and Socket are
            // still read from this object.
            BatchManager.Unsubscribe(new EventHandler(BatchManager_InBatchChanged));
            Unsubscribe(Socket);
            base.OnDiscarding();
        }

        private bool m_isBatchUpdating;
        private ConnectorEventSubscriber m_connectorSubscriber;
    }
}

using System;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Workspace;

namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// The inward-facing output of a configurable group: an inner plug drawn inside the group's
    /// canvas. The counterpart of <see cref="InwardFacingInputVisualViewModel"/>; a plug carries no
    /// breakpoint, so it derives from <see cref="InnerConnectorVisualViewModel"/> directly.
    /// </summary>
    public class InwardFacingOutputVisualViewModel : InnerConnectorVisualViewModel
    {
        internal InwardFacingOutputVisualViewModel(
            IPlug plug,
            IUndoableActionAdder adder,
            IMediator mediator,
            IBatchManager manager)
            : base(plug, adder, mediator)
        {
            ArgumentValidator.CheckForNullReference(manager, "manager");

            BatchManager = manager;
            // Tracks batch start and end so IsBatchUpdating follows the batch manager's InBatch
            // state.
            manager.Subscribe(new EventHandler(BatchManager_InBatchChanged), false);

            m_connectorSubscriber = new ConnectorEventSubscriber(this);
            Subscribe(plug);
        }

        protected IBatchManager BatchManager { get; private set; }

        internal IPlug Plug { get { return Model as IPlug; } }

        private void BatchManager_InBatchChanged(object sender, EventArgs e)
        {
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
            private InwardFacingOutputVisualViewModel m_host;

            public ConnectorEventSubscriber(InwardFacingOutputVisualViewModel host)
            {
                m_host = host;
            }

            public void OnEvent(object sender, KeyedEventArgs<ConnectorEvent> args)
            {
                m_host.Synchronise(
                    delegate()
                    {
                        switch (args.Key)
                        {
                            case ConnectorEvent.UserNameChanged: m_host.OnUserNameChanged(); break;
                        }
                    }
                    );
            }
        }

        private void Subscribe(IPlug plug)
        {
            plug.Subscribe(ConnectorEvent.UserNameChanged, m_connectorSubscriber);
        }

        private void Unsubscribe(IPlug plug)
        {
            plug.Unsubscribe(ConnectorEvent.UserNameChanged, m_connectorSubscriber);
        }

        private void OnUserNameChanged()
        {
            BatchManager.Execute(delegate()
            {
                OnPropertyChanged(() => UserName);
            }
            );
        }

        /// <summary>
        /// Layout is saved only once a position has been set, and only when the hosting group is
        /// found and is still equivalent to, or a descendant of, the saved features.
        /// </summary>
        protected override void AddWorkspaceProperties(WorkspaceInfo wi)
        {
            if (!TopLeftSet)
            {
                return;
            }

            IConfigurableFeatureGroup g = GetHostingGroup<IConfigurableFeatureGroup>(wi.Features);

            if (g != null && g.FindEquivalentOrAncestor(wi.Features) != null)
            {
                InwardFacingConnectorWorkspaceProperties p =
                    new InwardFacingConnectorWorkspaceProperties(g, Connector);

                p.TopLeft = TopLeft;
                p.ZOrder = ZOrder;
                wi.Add(p);
            }
        }

        /// <summary>
        /// Returns false when no saved layout exists for this connector, leaving position and Z
        /// order unchanged.
        /// </summary>
        internal override bool SetProperties(IWorkspaceResolver resolver, IFeatureGroup root)
        {
            InwardFacingConnectorWorkspaceProperties p = resolver.GetWorkspaceProperties<InwardFacingConnectorWorkspaceProperties>(Connector);
            bool result = (p != null);

            if (result)
            {
                TopLeft = p.TopLeft;
                ZOrder = p.ZOrder;
            }

            return result;
        }

        /// <summary>
        /// Mirrors the constructor's subscriptions so the manager and plug stop referencing this
        /// object once discarded.
        /// </summary>
        protected override void OnDiscarding()
        {
            BatchManager.Unsubscribe(new EventHandler(BatchManager_InBatchChanged));
            Unsubscribe(Plug);
            base.OnDiscarding();
        }

        private bool m_isBatchUpdating;
        private ConnectorEventSubscriber m_connectorSubscriber;
    }
}

/*
 * A connector visual placed inside a host; it cannot be positioned on its own. Its binding point
 * and bounds are stored relative to the host and shifted by HostTopLeft. It subscribes to the
 * connector's Changed event on construction and unsubscribes on discard. Each Changed event is
 * passed through Synchronise and then raises a UserName property change via the batch manager;
 * UserName itself reads and writes straight through to the connector.
 */
using System;
using System.Windows;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Workspace;
using DALLETRA.Common;
using DALLETRA.Events;

namespace DALLETRA.ViewModel.Visuals
{
	public class HostedConnectorVisualViewModel : ConnectorVisualViewModel
	{
		#region Fields

		private IBatchManager m_batchManager;
		private ConnectorEventSubscriber m_connectorSubscriber;

		#endregion

		#region Constructor

		internal HostedConnectorVisualViewModel(
			IConnector connector,
			IUndoableActionAdder adder,
			IBatchManager batchManager,
			IMediator mediator) : base(connector, adder, mediator)
		{
			ArgumentValidator.CheckForNullReference(batchManager, "batchManager");

			m_batchManager = batchManager;
			m_connectorSubscriber = new ConnectorEventSubscriber(this);

			Subscribe(connector);
		}

		#endregion


		#region ConnectorVisualViewModel Overrides

		public override bool CanBePositioned
		{
			get { return false; }
		}

		/// <summary>
		/// The host's top-left corner, added as an offset to every relative position this class
		/// returns.
		/// </summary>
		public Point HostTopLeft { get; set; }

		public override Point ConnectionBindingPoint
		{
			get
			{
				// Example: a relative binding point of (5,10) with HostTopLeft at (100,200) gives
				// (105,210).
				Point p = this.RelativeConnectionBindingPoint;
				p.Offset(this.HostTopLeft.X, this.HostTopLeft.Y);
				return p;
			}
		}

		public Point TopLeftRelativeToHost { get; set; }

		public override Rect Bounds
		{
			get
			{
				// Example: TopLeftRelativeToHost of (20,0) with HostTopLeft at (100,200) gives a
				// rectangle of the current Size whose corner is at (120,200).
				Point p = this.TopLeftRelativeToHost;
				p.Offset(this.HostTopLeft.X, this.HostTopLeft.Y);
				return new Rect(p, this.Size);
			}
		}

		#endregion

		#region Connector Event Subscription

		private void Subscribe(IConnector connector)
		{
			connector.Subscribe(ConnectorEvent.Changed, m_connectorSubscriber);
		}

		private void Unsubscribe(IConnector connector)
		{
			connector.Unsubscribe(ConnectorEvent.Changed, m_connectorSubscriber);
		}

		#endregion

		public string Name
		{
			get { return this.Connector.Name; }
		}

		public string UserName
		{
			get { return this.Connector.UserName; }
			set
			{
				this.Connector.UserName = value;
			}
		}

		/// <summary>
		/// The notification is passed to the batch manager's Execute instead of being raised
		/// directly.
		/// </summary>
		private void OnUserNameChanged()
		{
			m_batchManager.Execute(RaiseUserNameChanged);
		}

		/// <summary>
		/// Left empty, so this visual contributes no workspace properties.
		/// </summary>
		protected override void AddWorkspaceProperties(WorkspaceInfo wi)
		{
		}

		protected override void OnDiscarding()
		{
			// Unsubscribes from the connector before the base discarding runs, so no further
			// Changed events reach this view model.
			Unsubscribe(this.Connector);
			base.OnDiscarding();
		}

		private void RaiseUserNameChanged()
		{
			this.OnPropertyChanged(() => this.UserName);
		}

		private class ConnectorEventSubscriber : IKeyedEventSubscriber<ConnectorEvent>
		{
			private HostedConnectorVisualViewModel m_host;

			public ConnectorEventSubscriber(HostedConnectorVisualViewModel host)
			{
				m_host = host;
			}

			public void OnEvent(object sender, KeyedEventArgs<ConnectorEvent> args)
			{
				m_host.Synchronise(() =>
				{
					ConnectorEvent e = args.Key;
					switch (e)
					{
						// Any Changed event is treated as a possible user name change; the
						// notification is raised whatever actually changed on the connector.
						case ConnectorEvent.Changed:
							m_host.OnUserNameChanged();
							break;
					}
				});
			}
		}
	}
}

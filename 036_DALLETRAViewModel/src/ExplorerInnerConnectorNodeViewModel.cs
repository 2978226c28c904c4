/*
 * Represents a connector as an explorer tree node whose displayed name is read from and written
 * through the connector model. The constructor stores a nested subscriber and registers it for the
 * connector's name-changed event. When that event fires, the handler runs through Synchronise,
 * raises Name's change notification and asks the parent node to refresh its sorted children view.
 * Renames go through the shared name changer, and a refusal shows a name-in-use message.
 * Discarding unsubscribes the same stored subscriber instance.
 */
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
	public abstract class ExplorerInnerConnectorNodeViewModel
		: ExplorerNodeViewModel
	{
		private ConnectorEventSubscriber m_subscriber;
		private class ConnectorEventSubscriber
			: IKeyedEventSubscriber<ConnectorEvent>
		{
			private ExplorerInnerConnectorNodeViewModel m_host;

			public ConnectorEventSubscriber(ExplorerInnerConnectorNodeViewModel host)
			{
				m_host = host;
			}

			public void OnEvent(object sender, KeyedEventArgs<ConnectorEvent> args)
			{
				// The handler body runs through the host's Synchronise; only NameChanged is
				// handled and any other key is ignored.
				m_host.Synchronise(() =>
				{
					switch (args.Key)
					{
						case ConnectorEvent.NameChanged:
							m_host.OnPropertyChanged(() => m_host.Name);

							var owner = m_host.Parent as ExplorerNodeViewModel;
							if (owner != null)
							{
								// The parent's children are sorted by name, so its view is
								// refreshed to move this node to its new position.
								owner.RefreshChildrenView();
							}
							break;
					}
				});
			}
		}

		protected ExplorerInnerConnectorNodeViewModel()
			: base()
		{ }

		protected internal ExplorerInnerConnectorNodeViewModel(
			IConnector connector,
			ExplorerNodeViewModel parent,
			INameChanger nameChanger,
			IMediator mediator,
			IMessageBoxHelper helper)
			: base(connector, parent, nameChanger, mediator, helper)
		{
			m_subscriber = new ConnectorEventSubscriber(this);

			connector.Subscribe(ConnectorEvent.NameChanged, m_subscriber);
		}

		internal IConnector Connector
		{
			get
			{
				return Model as IConnector;
			}
		}

		public override string Name
		{
			get
			{
				return Connector.UserName;
			}
			set
			{
				string oldName = Name;
				if (oldName != value)
				{
					// Equal names skip the changer entirely; a false result means the name was
					// refused, and Name keeps returning the connector's unchanged UserName.
					bool nameChanged = NameChanger.ChangeName(Connector, value);
					if (!nameChanged)
					{
						ShowNameInUseMessage();
					}
				}
			}
		}

		protected override void HighlightTarget()
		{
			// Only a parent of the view-opening type supplies a group; otherwise null is passed to
			// OpenFeatureGroupView before panning to this connector.
			var owner = Parent as ViewOpeningExplorerNodeViewModel;
			IFeatureGroup group = owner == null ? null : owner.Group;

			OpenFeatureGroupView(group);
			PanAndZoomToModelObject();
		}

		protected override void OnDiscarding()
		{
			base.OnDiscarding();

			Connector.Unsubscribe(ConnectorEvent.NameChanged, m_subscriber);
		}
	}
}

/*
 * View model for a connector shown inside a feature group. While it lives it listens to the
 * connector's HasChanged event through a nested subscriber. Each name change is recorded as an
 * undoable action holding the old name, and the recording runs inside the host's Synchronise. It
 * can also find the feature group that hosts the connector, by walking the connector's
 * hierarchical name. The subscription is removed on discard.
 */
using System;
using System.Linq;

using DALLETRA.Events;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;

using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.UndoableActions;
using System.Windows;


namespace DALLETRA.ViewModel.Visuals
{
	public abstract class InnerConnectorVisualViewModel : ConnectorVisualViewModel
	{
		private ConnectorEventSubscriber m_subscriber;

		internal abstract bool SetProperties(IWorkspaceResolver resolver, IFeatureGroup root);

		protected internal InnerConnectorVisualViewModel(IConnector connector, IUndoableActionAdder adder, IMediator mediator)
			: base(connector, adder, mediator)
		{
			m_subscriber = new ConnectorEventSubscriber(this);
			Subscribe(connector);
		}

		internal T GetHostingGroup<T>(IFeature[] features)
			where T : class, IFeatureGroup
		{
			// Every feature group in the array is tried in turn, and the first group that yields a
			// hosting group of type T wins.
			var groups =
				from g in features.OfType<IFeatureGroup>()
				let result = GetHostingGroup<T>(g)
				where result != null
				select result;
			return groups.FirstOrDefault();
		}

		private T GetHostingGroup<T>(IFeatureGroup root)
			where T : class, IFeatureGroup
		{
			var path = Connector.GetHierarchicalName(root).ToArray();
			// The last path segment, the connector's own name, is dropped to get the group path.
			// For example, ["Root","G1","In"] gives ["Root","G1"], which is looked up with Find.
			// ["Root","In"] gives ["Root"], which matches the root itself; that returns null if
			// root is not a T.
			var extrpath = path.Take(path.Length - 1).ToArray();
			if (extrpath.Length == 1 && extrpath[0] == root.Name)
			{
				return root as T;
			}
			return root.Find<T>(extrpath);
		}

		#region Subscription

		private void Subscribe(IConnector connector)
		{
			connector.Subscribe(ConnectorEvent.HasChanged, m_subscriber);
		}

		private void Unsubscribe(IConnector connector)
		{
			connector.Unsubscribe(ConnectorEvent.HasChanged, m_subscriber);
		}

		private class ConnectorEventSubscriber : IKeyedEventSubscriber<ConnectorEvent>
		{
			private InnerConnectorVisualViewModel m_host;

			public ConnectorEventSubscriber(InnerConnectorVisualViewModel host)
			{
				m_host = host;
			}

			/// <summary>
			/// The handler only responds to HasChanged, reading the previous name from a string
			/// ValueChangedEventArgs.
			/// </summary>
			public void OnEvent(object sender, KeyedEventArgs<ConnectorEvent> args)
			{
				m_host.Synchronise(() =>
				{
					switch (args.Key)
					{
						case ConnectorEvent.HasChanged:
							var stringChanged =
								args.InnerEventArgs as ValueChangedEventArgs<string>;
							m_host.AddChangeConnectorNameUndoableAction(
								sender as IConnector, stringChanged.OldValue);
							break;
					}
				});
			}
		}
		#endregion

		#region Properties

		public override bool CanBePositioned
		{
			get { return true; }
		}

		public string UserName
		{
			get { return Connector.UserName; }
			set
			{
				Connector.UserName = value;
			}
		}

		public override Point ConnectionBindingPoint
		{
			get
			{
				// Point is a value type, so Offset changes only this copy. For example, relative
				// (5,10) with TopLeft (100,200) gives (105,210).
				var result = RelativeConnectionBindingPoint;
				var ownerTopLeft = TopLeft;
				result.Offset(ownerTopLeft.X, ownerTopLeft.Y);
				return result;
			}
		}

		#endregion

		private void AddChangeConnectorNameUndoableAction(IConnector connector, string oldName)
		{
			UndoableActionAdder.TryAddUndoableAction<ChangeConnectorUserNameUndoableAction>(
				connector, oldName, Mediator);
		}

		protected override void OnDiscarding()
		{
			// Unsubscribing must happen before base.OnDiscarding, because the base clears Model
			// and Connector would then be null.
			Unsubscribe(this.Connector);
			base.OnDiscarding();
		}
	}
}

/*
 * Base for transferers that keep a socket's connections across a feature transfer by routing them
 * through gateway socket/plug pairs. Before the transfer, derived classes fill the shared restorer
 * list through AddConnectionRestorers, typically by calling ProcessGatewayConnections. After the
 * transfer, each restorer in that list is replayed. ProcessGatewayConnections groups the socket's
 * plugs into runs. Each run that stays behind gets its own gateway, created through the abstract
 * GetNewGatewayPair. Each run that moves gets restorers that reconnect its plugs at fixed
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference.TransferHelpers;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.UndoableActions;

namespace DALLETRA.ViewModel.Reference.TransferHelpers
{
	internal abstract class GatewayConnectionFeatureTransferer : CoreFeatureTransferer
	{
		#region PlugInfo

		private struct PlugInfo
		{
			/// <summary>
			/// Chaining to this() lets the constructor assign the auto-properties of this struct.
			/// </summary>
			public PlugInfo(IPlug plug, Int32 connectionNumber, Boolean isTransferring)
				: this()
			{
				this.Plug = plug;
				this.ConnectionNumber = connectionNumber;
				this.IsTransferring = isTransferring;
			}

			public IPlug Plug
			{
				get;
				private set;
			}

			public Int32 ConnectionNumber
			{
				get;
				private set;
			}

			public Boolean IsTransferring
			{
				get;
				private set;
			}
		}

		#endregion

		#region Fields

		private IUndoableActionAdder m_adder;
		private IMediator m_mediator;
		/// <summary>
		/// Filled during the pre-transfer step and replayed during the post-transfer step of the
		/// same transfer, so the two calls must come in that order.
		/// </summary>
		private IList<ConnectionRestorer> m_list = new List<ConnectionRestorer>();

		#endregion //Fields

		#region Constructors

		protected GatewayConnectionFeatureTransferer(IUndoableActionAdder adder, IMediator mediator, INameChanger nameChanger)
			: base(nameChanger)
		{
			m_adder = adder;
			m_mediator = mediator;
		}
		
		#endregion //Constructors

		#region Methods

		protected abstract void AddConnectionRestorers(
			IList<ConnectionRestorer> list,
			IFeature[] features,
			IFeatureGroup fromGroup,
			IFeatureGroup toGroup);

		/// <summary>
		/// Moves the plug only when its current position differs from the wanted one. In that case
		/// an undoable action records the old and new numbers. A plug already in place adds no undo
		/// entry.
		/// </summary>
		protected void RepositionPlugIfNecessary(Int32 connectionNumber, IPlug plug, ISocket socket)
		{
			Int32 number = socket.GetPosition(plug);

			if (number != connectionNumber)
			{
				socket.MovePlug(number, connectionNumber);
				m_adder.TryAddUndoableAction
				<
					ChangeConnectionNumberUndoableAction
				>
				(
					socket,
					number,
					connectionNumber,
					m_mediator
				);
			}
		}

		protected Boolean ConnectorIsTransferring(IConnector connector, IFeature[] features)
		{
			// True when the connector's host is one of the features being moved.
			return features.Contains(connector.Host);
		}

		protected Boolean IsGroupProxy(ISocket socket, IConfigurableFeatureGroup group, out IPlug underlyingPlug)
		{
			// A non-null underlying connector marks the socket as a proxy. The direct cast fails
			// if that connector is not a plug.
			underlyingPlug = (IPlug)group.GetUnderlyingConnector(socket);

			return underlyingPlug != null;
		}

		protected Boolean IsGroupProxy(ISocket socket, IConfigurableFeatureGroup group)
		{
			IPlug underlyingPlug;

			return IsGroupProxy(socket, group, out underlyingPlug);
		}

		protected Boolean IsGroupProxy(IPlug plug, IConfigurableFeatureGroup group, out ISocket underlyingSocket)
		{
			underlyingSocket = (ISocket)group.GetUnderlyingConnector(plug);

			return underlyingSocket != null;
		}

		protected Boolean IsGroupProxy(IPlug plug, IConfigurableFeatureGroup group)
		{
			ISocket underlyingSocket;

			return IsGroupProxy(plug, group, out underlyingSocket);
		}

		protected Boolean IsInwardFacingConnector(IPlug plug, IConfigurableFeatureGroup group, out ISocket proxy)
		{
			// The group returning a proxy for the plug is what makes it inward facing. Overloads
			// without the out parameter discard the connector found.
			proxy = (ISocket)group.GetProxyConnector(plug);
			
			return proxy != null;
		}

		protected Boolean IsInwardFacingConnector(IPlug plug, IConfigurableFeatureGroup group)
		{
			ISocket proxy;

			return IsInwardFacingConnector(plug, group, out proxy);
		}

		protected Boolean IsInwardFacingConnector(ISocket socket, IConfigurableFeatureGroup group, out IPlug proxy)
		{
			proxy = (IPlug)group.GetProxyConnector(socket);

			return proxy != null;
		}

		protected Boolean IsInwardFacingConnector(ISocket socket, IConfigurableFeatureGroup group)
		{
			IPlug proxy;

			return IsInwardFacingConnector(socket, group, out proxy);
		}

		/// <summary>
		/// Sealed so that derived classes add behaviour only through AddConnectionRestorers. The
		/// list is cleared first, so restorers from an earlier transfer are never replayed.
		/// </summary>
		protected sealed override void PerformPreTransferActions(IFeature[] features, IFeatureGroup fromGroup, IFeatureGroup toGroup)
		{
			base.PerformPreTransferActions(features, fromGroup, toGroup);

			m_list.Clear();
			AddConnectionRestorers(m_list, features, fromGroup, toGroup);
		}

		protected sealed override void PerformPostTransferActions(IFeature[] features, IFeatureGroup fromGroup, IFeatureGroup toGroup)
		{
			base.PerformPostTransferActions(features, fromGroup, toGroup);

			this.Restore();
		}

		private void Restore()
		{
			foreach (ConnectionRestorer restorer in m_list)
				restorer.Restore();
		}

		#region ProcessGatewayConnections

		protected void ProcessGatewayConnections(
			ISocket socket,
			IPlug plug,
			IFeature[] features,
			IConfigurableFeatureGroup group,
			IList<ConnectionRestorer> list)
		{
			// First, put the connected plugs into groups.
			var plugsWithConnectionNumbersAndIsTransferringFlags =
				socket
					.GetPlugs()
					.Select(p => new PlugInfo(p, socket.GetPosition(p), this.ConnectorIsTransferring(p, features)));
					

			// Adjacent plugs share a group only if their positions are consecutive and their
			// transferring flags match. Example: positions 0,1,2,3 with flags no,no,yes,no give
			// the groups [0,1], [2] and [3].
			IEnumerable<PlugInfo>[] plugGroups =
				plugsWithConnectionNumbersAndIsTransferringFlags
					.GroupAdjacentBy((a1, a2) => a2.ConnectionNumber == a1.ConnectionNumber + 1 &&
												 a2.IsTransferring == a1.IsTransferring)
												 .ToArray();

			// Count how many gateways we need, and the total of all connections.
			Int32 gatewayCount = 0;
			Int32 totalPlugCount = 0;
			// Connections that transfer count for the total.
			foreach (var plugGroup in plugGroups)
			{
				// A run that stays needs one gateway and takes one position. A run that moves
				// takes one position per plug. For the example above, gatewayCount is 2 and
				// totalPlugCount is 3.
				if (!plugGroup.First().IsTransferring)
				{
					gatewayCount++;
					totalPlugCount++;
				}
				else
				{
					totalPlugCount += plugGroup.Count();
				}
			}
			


			// Establish the 1 or more gateways and record the connections
			// which take place.
			Tuple<ISocket, IPlug>[] proxies = this.EstablishGatewayPair(socket, plug, group, gatewayCount);
			// New restorers are inserted at this index. Because the groups and plugs are walked
			// backwards, each socket's restorers end up in ascending position order.
			Int32 listCount = list.Count;
			foreach (ISocket p in plug.GetSockets())
			{
				Int32 totalPlugIndex = totalPlugCount - 1;//Index of the overall position which we're setting.
				Int32 gatewayIndex = proxies.Length - 1;
				Int32 connectorConnectionNumber = p.GetPosition(plug);

				// Positions are handed out from the highest down, matching the reverse walk over
				// groups.
				for (Int32 index = plugGroups.Length - 1; index >= 0; index--)
				{
					
					IEnumerable<PlugInfo> plugGroup = plugGroups[index];
					if (plugGroup.First().IsTransferring)
					{
						
						foreach (IPlug o in plugGroup.Select(a => a.Plug).Reverse())
						{
							// The target position is the plug's position on this socket plus the
							// run's overall index. In the example, the moving plug gets index 1.
							var restorer = new FixedPositionConnectionRestorer(p,
								o,
								connectorConnectionNumber + totalPlugIndex--,
								RepositionPlugIfNecessary);
							list.Insert(listCount, restorer);
						}
					}
					else
					{
						// Gateways are taken from the end of the array, so proxies[0], the
						// original pair, serves the first staying run.
						IPlug gatewayPlug = proxies[gatewayIndex].Item2;
						p.Connect(gatewayPlug);
						RepositionPlugIfNecessary(connectorConnectionNumber, gatewayPlug, p);
						gatewayIndex--;
						totalPlugIndex--;
					}
				}
			}

			ShiftRelevantRemainingConnectionGroups(plugGroups, proxies);
		}

		private Tuple<ISocket, IPlug>[] EstablishGatewayPair(ISocket socket, IPlug plug, IConfigurableFeatureGroup group, Int32 proxyCount)
		{
			// A count of zero gives an empty array. Slot 0 reuses the given pair, and every
			// further slot is a new pair with the socket's data type.
			var proxies = new Tuple<ISocket, IPlug>[proxyCount];
			if (proxyCount > 0)
			{
				proxies[0] = new Tuple<ISocket, IPlug>(socket, plug);
				Type type = socket.DataType;
				for (Int32 i = 1; i < proxyCount; i++)
				{
					this.GetNewGatewayPair(type, group, out socket, out plug);
					proxies[i] = new Tuple<ISocket, IPlug>(socket, plug);
				}
			}
			return proxies;
		}

		protected abstract void GetNewGatewayPair(Type dataType, IConfigurableFeatureGroup group, out ISocket socket, out IPlug plug);

		private static void ShiftRelevantRemainingConnectionGroups(IEnumerable<PlugInfo>[] plugGroups, Tuple<ISocket, IPlug>[] proxies)
		{
			// With one gateway or none, every staying plug is already on the original socket.
			if (proxies.Length < 2)
				return;

			Int32 ProxyIndex = 1;
			// Then go through the OTHER groups
			foreach (IEnumerable<PlugInfo> p in plugGroups.Where(pg=>!pg.First().IsTransferring).Skip(1))
			{
				// Then move each plug in the PlugInfo in that group
				// connnecting to the appropriate proxy.
				foreach (IPlug o in p.Select(a=>a.Plug))
				{
					o.Disconnect(proxies[0].Item1);
					ISocket actualSocket = proxies[ProxyIndex].Item1;
					actualSocket.Connect(o);
				}
				ProxyIndex++;
			}

		}


		#endregion //Process Gateway Connections


		#endregion //Methods
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Reference.TransferHelpers
{
	/// <summary>
	/// Moves features into a configurable group and adds proxy connectors so that connections
	/// crossing the group boundary survive the move.
	/// </summary>
	internal sealed class InboundFeatureTransferer : GatewayConnectionFeatureTransferer
	{
		public InboundFeatureTransferer(IUndoableActionAdder adder, IMediator mediator, INameChanger nameChanger)
			: base(adder, mediator, nameChanger)
		{
		}

		protected override void AddConnectionRestorers(IList<ConnectionRestorer> list, IFeature[] features,
			IFeatureGroup fromGroup, IFeatureGroup toGroup)
		{
			// Proxies are created on the target group, so a group that is not configurable cannot
			// take part.
			IConfigurableFeatureGroup group = toGroup as IConfigurableFeatureGroup;
			if (group == null)
			{
				throw new InvalidOperationException("The target group must be a configurable feature group.");
			}

			// For each socket in each of the features being transferred...
			foreach (var socket in features.SelectMany(f => f.GetSockets()))
			{
				ProcessSocket(socket, features, group, list);
			}

			// For each plug in each of the features being transferred...
			var processedSockets = new HashSet<ISocket>();
			foreach (var plug in features.SelectMany(f => f.GetPlugs()))
			{
				ProcessPlug(plug, features, group, processedSockets, list);
			}
		}

		/// <summary>
		/// Adds one restorer per plug, or one for each run of plugs that moves onto a new output
		/// proxy.
		/// </summary>
		private void ProcessSocket(ISocket socket, IFeature[] features, IConfigurableFeatureGroup group,
			IList<ConnectionRestorer> list)
		{
			IPlug[] plugs = socket.GetPlugs();
			int plugsLength = plugs.Length;
			for (int i = 0; i < plugsLength; ++i)
			{
				var plug = plugs[i];
				ConnectionRestorer restorer;
				if (ConnectorIsTransferring(plug, features))
				{
					restorer = new ConventionalConnectionRestorer(socket, plug);
				}
				else
				{
					ISocket groupSocket;
					if (IsGroupProxy(plug, group, out groupSocket))
					{
						restorer = new GatewaySocketConnectionRestorer(socket, groupSocket);
					}
					else
					{
						// Search for the next "important" connection.
						int j = i;
						// Stops at the first transferring or proxy plug, or at the end. For
						// example, with plugs [A, B, C] where only C is transferring and i = 0, j
						// stops at 2.
						while (++j < plugsLength && !(ConnectorIsTransferring(plugs[j], features) || IsGroupProxy(plugs[j], group))) { }

						// Create a "new" output proxy and tie it into the chain.
						ISocket proxy = ConnectionRestorer.CreateOutputProxy(socket.DataType, group);
						IPlug groupPlug = (IPlug)group.GetUnderlyingConnector(proxy);
						// Continuing that example, A and B move onto one proxy. i becomes 1, so
						// the loop's ++i processes C next.
						IPlug[] plugsToMove = plugs.Skip(i).Take(j - i).ToArray();
						// Skip the plugs that we are about to move.
						i = j - 1;

						// Whether we're moving one connector or a whole chain of connectors, every one is
						// connected the same way.
						for (j = 0; j < plugsToMove.Length; ++j)
						{
							proxy.Connect(plugsToMove[j]);
						}

						// Now we connect the socket that we're modifying to the proxy's plug.
						restorer = new ConventionalConnectionRestorer(socket, groupPlug);
					}
				}
				list.Add(restorer);
			}
		}

		private void ProcessPlug(IPlug plug, IFeature[] features, IConfigurableFeatureGroup group,
			HashSet<ISocket> processedSockets, IList<ConnectionRestorer> list)
		{
			// Sockets on transferring features are left out because ProcessSocket already restored
			// those connections from the socket side.
			ISocket[] sockets = plug.GetSockets().Where(s => !ConnectorIsTransferring(s, features)).ToArray();
			List<ISocket> importantSockets = new List<ISocket>();
			for (int i = 0; i < sockets.Length; ++i)
			{
				var socket = sockets[i];
				IPlug groupPlug;
				if (IsGroupProxy(socket, group, out groupPlug))
				{
					// The important scenario here is when two proxies are connected.
					// Each such socket is handled only once.
					if (processedSockets.Add(socket))
					{
						ProcessGatewayConnections(socket, groupPlug, features, group, list);
					}
				}
				else
				{
					importantSockets.Add(socket);
				}
			}

			// No input proxy is created when every remaining socket was a group proxy.
			if (importantSockets.Any())
			{
				// Where possible we want to retain the connections from the current plug.
				// So to achieve this, we create an input proxy, move the remaining sockets of the
				// current plug onto the proxy, and then connect the proxy's underlying socket to
				// the current plug.
				IPlug proxy = ConnectionRestorer.CreateInputProxy(plug.DataType, group);
				ISocket groupSocket = (ISocket)group.GetUnderlyingConnector(proxy);

				list.Add(new ConventionalConnectionRestorer(groupSocket, plug));

				foreach (var socket in importantSockets)
				{
					// When we transfer connections from the perspective of one group to another,
					// we need to preserve the order of connections in the input and output
					// proxies. Otherwise, they will appear in the group in the wrong order.
					int position = socket.GetPosition(plug);
					socket.Connect(proxy);
					RepositionPlugIfNecessary(position, proxy, socket);
				}
			}
		}

		/// <summary>
		/// Uses the same output-proxy and underlying-plug pairing as ProcessSocket.
		/// </summary>
		protected override void GetNewGatewayPair(Type dataType, IConfigurableFeatureGroup group, out ISocket socket,
			out IPlug plug)
		{
			socket = ConnectionRestorer.CreateOutputProxy(dataType, group);
			plug = (IPlug)group.GetUnderlyingConnector(socket);
		}
	}
}

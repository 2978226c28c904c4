namespace DALLETRA.ViewModel.Reference.TransferHelpers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using DALLETRA.MvvmCore.Contracts;
	using DALLETRA.TransformFramework.Server;
	using DALLETRA.ViewModel;
	using DALLETRA.ViewModel.Services.Contracts;
	
	internal sealed class OutboundFeatureTransferer : GatewayConnectionFeatureTransferer
	{
		public OutboundFeatureTransferer
		(
			IUndoableActionAdder adder,
			IMediator mediator,
			INameChanger nameChanger
		)
			: base(adder, mediator, nameChanger)
		{}
		
		protected override void AddConnectionRestorers(IList<ConnectionRestorer> list, IFeature[] features, IFeatureGroup fromGroup, IFeatureGroup toGroup)
		{
			// Gateway proxies can only be created on a configurable group, so any other source
			// group is rejected.
			var group = fromGroup as IConfigurableFeatureGroup;
			if(group == null)
			{
				throw new InvalidOperationException("The source group must be a configurable feature group.");
			}
			
			var sockets = features.SelectMany(f => f.GetSockets());
			foreach(var socket in sockets)
			{
				ProcessSocket(socket, features, group, list);
			}
			
			var processedSockets = new HashSet<ISocket>();
			var plugs = features.SelectMany(f => f.GetPlugs());
			foreach(var plug in plugs)
			{
				ProcessPlug(plug, features, group, processedSockets, list);
			}
		}
		
		private void ProcessSocket
		(
			ISocket socket,
			IFeature[] features,
			IConfigurableFeatureGroup group,
			IList<ConnectionRestorer> list
		)
		{
			var plugs = socket.GetPlugs();
			for(int i = 0; i < plugs.Length; i++)
			{
				var plug = plugs[i];
				ConnectionRestorer restorer;
				if(ConnectorIsTransferring(plug, features))
				{
					// This plug is connected to a socket that is already moving.
					// No gateway is needed.
					restorer = new ConventionalConnectionRestorer(socket, plug);
				}
				else
				{
					ISocket inwardSocket;
					if(IsInwardFacingConnector(plug, group, out inwardSocket))
					{
						// This plug is promoted to the socket already, and it's connected.
						// No need to create a new gateway for this, expose socket as entry.
						restorer = new GatewaySocketConnectionRestorer(socket, inwardSocket);
					}
					else
					{
						// This plug is connected to a socket that is
						// not transferring, which means that the connection
						// point to these plugs will return to its previous state.
						// We need to create a gateway to these plugs from the
						// new, recreated feature. Save the index of this plug.
						int firstIndex = i;
						// Group the run of consecutive plugs that neither move nor already cross
						// the boundary, so one gateway input serves them all. For plugs [A, B, C]
						// where only C moves, firstIndex is 0, the loop stops at i = 2, and A and
						// B share one input.
						while(i < plugs.Length
							&& !ConnectorIsTransferring(plugs[i], features)
							&& !IsInwardFacingConnector(plugs[i], group))
						{
							i++;
						}
						
						// Create an input (gateway) to these plugs
						var gatewayInput = ConnectionRestorer.CreateInputProxy(socket.DataType, group);
						// Connect the UnderlyingSocket of the interface to all the plugs in the range.
						var underlyingSocket = (ISocket)group.GetUnderlyingConnector(gatewayInput);
						// Slice the run before i is decremented. Take(i - firstIndex) needs the
						// index just past the run.
						var connectedPlugs = plugs.Skip(firstIndex).Take(i - firstIndex).ToArray();
						i--; // We went too far, back off one step.
						for(int j = 0; j < connectedPlugs.Length; j++)
						{
							underlyingSocket.Connect(connectedPlugs[j]);
						}
						// Change the restorer so that the socket will point to the created input.
						restorer = new ConventionalConnectionRestorer(socket, gatewayInput);
					}
				}
				list.Add(restorer);
			}
		}
		
		private void ProcessPlug
		(
			IPlug plug,
			IFeature[] features,
			IConfigurableFeatureGroup group,
			HashSet<ISocket> processedSockets,
			IList<ConnectionRestorer> list
		)
		{
			// Sockets on moving features are left out here because ProcessSocket already restores
			// those links from the socket side.
			var connectedSockets = plug.GetSockets()
				.Where(s => !ConnectorIsTransferring(s, features))
				.ToArray();
			var remainingSockets = new List<ISocket>();
			for(int j = 0; j < connectedSockets.Length; j++)
			{
				var socket = connectedSockets[j];
				IPlug outwardPlug;
				if(IsInwardFacingConnector(socket, group, out outwardPlug))
				{
					// This plug is connected to a socket that is
					// not transferring, which means that the connection
					// point to these plugs will return to its previous state.
					// We need to create a gateway to these plugs from the
					// new, recreated feature.
					if(processedSockets.Add(socket))
					{
						ProcessGatewayConnections
						(
							socket,
							outwardPlug,
							features,
							group,
							list
						);
					}
				}
				else
				{
					remainingSockets.Add(socket);
				}
			}
			// No gateway output is created when every staying socket already has a boundary
			// connection.
			if(remainingSockets.Any())
			{
				// Create an output (gateway) to these plugs
				var gatewayOutput = ConnectionRestorer.CreateOutputProxy(plug.DataType, group);
				var underlyingPlug = (IPlug)group.GetUnderlyingConnector(gatewayOutput);
				
				var gatewayRestorer = new ConventionalConnectionRestorer(gatewayOutput, plug);
				list.Add(gatewayRestorer);
				
				foreach(var socket in remainingSockets)
				{
					// Read the position before connecting, so the underlying plug can be put back
					// into the original plug's slot.
					int position = socket.GetPosition(plug);
					
					// Connect the UnderlyingSockets of the interface to the plug
					// in the range.
					socket.Connect(underlyingPlug);
					
					RepositionPlugIfNecessary(position, underlyingPlug, socket);
				}
			}
		}
		
		protected override void GetNewGatewayPair
		(
			Type dataType,
			IConfigurableFeatureGroup group,
			out ISocket socket,
			out IPlug plug
		)
		{
			// The input proxy's underlying connector inside the group is its socket.
			plug = ConnectionRestorer.CreateInputProxy(dataType, group);
			socket = (ISocket)group.GetUnderlyingConnector(plug);
		}
	}
	
}

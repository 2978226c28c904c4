/*
 * Swaps one feature for another inside its parent group while carrying over the old feature's
 * connections. ReplaceFeature adds the new feature, then copies each connection touching the old
 * feature onto a same-named, same-typed connector of the new one where such a connector exists.
 * Only after that does it remove the old feature. Whenever a new plug is connected and lands at a
 * different position on its socket, it is moved back to the old connection number. Each such move
 * is recorded with the project undo adder.
 */
using System;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using System.Linq;
using System.ComponentModel.Composition;
using DALLETRA.ViewModel.UndoableActions;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(MEFedMVVM.ViewModelLocator.ServiceType.Both, typeof(IFeatureReplacer))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class FeatureReplacer : IFeatureReplacer
    {
        private IUndoableActionAdder m_projectAdder;
        private IMediator m_mediator;

        [ImportingConstructor]
        public FeatureReplacer([Import("ProjectUndoableActionAdder", typeof(IUndoableActionAdder))] IUndoableActionAdder projectAdder, IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(projectAdder, "projectAdder");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            m_projectAdder = projectAdder;
            m_mediator = mediator;
        }

        public bool ReplaceFeature(IFeature oldFeature, IFeature newFeature)
        {
            IFeatureGroup parent = oldFeature.Parent;
            // A failed add leaves everything untouched and reports false. With no parent, both the
            // add and the remove steps are skipped and only the connections are transferred.
            if (parent != null && !parent.Add(newFeature))
            {
                return false;
            }

            TransferConnections(oldFeature, newFeature);

            // If the old feature cannot be removed, the new one is taken out again so that the
            // parent does not hold both.
            if (parent != null && !parent.Remove(oldFeature))
            {
                parent.Remove(newFeature);
                return false;
            }

            return true;
        }

        private void TransferConnections(IFeature fromFeature, IFeature toFeature)
        {
            // find old connections
            Connection[] oldConnections = fromFeature.GetConnections();

            // Numbers are copied in the same order as oldConnections, so numbers[i] is the
            // original position of connection i.
            int[] numbers = oldConnections.Select(c => c.ConnectionNumber).ToArray();

            // find plugs and sockets of the new feature
            IPlug[] plugs = toFeature.GetPlugs();
            ISocket[] sockets = toFeature.GetSockets();

            // find and assign the connections
            for (int i = 0; i < oldConnections.Length; ++i)
            {
                Connection oldConnection = oldConnections[i];
                IPlug plug = oldConnection.Plug;
                ISocket socket = oldConnection.Socket;

                // A connection from the old feature to itself needs both ends to be found on the
                // new feature. Otherwise only the end hosted by the old feature is swapped, and
                // the other end is reused as it is.
                if (plug.Host == fromFeature && socket.Host == fromFeature)
                {
                    IPlug plug2 = Find(plugs, plug.Name, plug.DataType);
                    ISocket socket2 = Find(sockets, socket.Name, socket.DataType);
                    if (plug2 != null && socket2 != null)
                    {
                        plug2.Connect(socket2);
                        RepositionPlugIfNecessary(numbers[i], plug2, socket2);
                    }
                }
                else if (plug.Host == fromFeature)
                {
                    IPlug plug2 = Find(plugs, plug.Name, plug.DataType);
                    if (plug2 != null)
                    {
                        ISocket socket2 = oldConnection.Socket;
                        plug2.Connect(socket2);
                        RepositionPlugIfNecessary(numbers[i], plug2, socket2);
                    }
                }
                else if (socket.Host == fromFeature)
                {
                    ISocket socket2 = Find(sockets, socket.Name, socket.DataType);
                    if (socket2 != null)
                    {
                        // Only plugs are repositioned, so this branch restores no connection
                        // number.
                        socket2.Connect(oldConnection.Plug);
                    }
                }
            }
        }

        private void RepositionPlugIfNecessary(int connectionNumber, IPlug plug, ISocket socket)
        {
            // For example, if the new plug was attached at position 2 but the old connection was
            // number 0, the plug is moved from 2 to 0 and the undo action stores both numbers.
            int oldNumber = socket.GetPosition(plug);
            if (oldNumber != connectionNumber)
            {
                socket.MovePlug(oldNumber, connectionNumber);
                m_projectAdder.TryAddUndoableAction<ChangeConnectionNumberUndoableAction>(socket, oldNumber, connectionNumber, m_mediator);
            }
        }

        private T Find<T>(System.Collections.Generic.IEnumerable<T> connectors, string name, Type dataType) where T : IConnector
        {
            // Matches on exact name and data type. The first match wins, and null is returned when
            // none fits.
            return connectors.FirstOrDefault(p => p.Name == name && p.DataType == dataType);
        }
    }
}

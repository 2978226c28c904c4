/*
 * Packages features, their connections and a workspace for a merge, and is serializable as a unit.
 * Connections are rebuilt against the supplied features: each plug and socket is located by its
 * host feature's name and its own user name. Only connections whose two ends both resolve become
 * connector pairs, and each pair keeps the original connection number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services
{
    [Serializable]
    public class WorkspaceMergeInfo
    {
        public WorkspaceMergeInfo(IFeature[] features, Connection[] connections, Workspace.Workspace workspace)
        {
            Features = features;
            // The pairs point at plugs and sockets found in the features passed in; the
            // connection's own hosts are used only for their names.
            ConnectorPairs = CreateConnectorPairs(connections, features);
            Workspace = workspace;
        }

        static Reference.ConnectorPair[] CreateConnectorPairs(Connection[] connections, IFeature[] clonedFeatures)
        {
            List<Reference.ConnectorPair> connectorPairs =
                    new List<Reference.ConnectorPair>();

            // A connection with either end missing from the features is dropped without error, so
            // the pair array can be shorter than the input.
            foreach (Connection connection in connections)
            {
                IPlug plug = FindHostedPlugByName(connection.Plug, clonedFeatures);
                ISocket socket = FindHostedSocketByName(connection.Socket, clonedFeatures);

                if (plug != null && socket != null)
                {
                    connectorPairs.Add(new Reference.ConnectorPair
                    {
                        Plug = plug,
                        Socket = socket,
                        ConnectionNumber = connection.ConnectionNumber
                    });
                }
            }
            
            return connectorPairs.ToArray();
        }

        static IPlug FindHostedPlugByName(IPlug plug, IFeature[] features)
        {
            string userName = plug.UserName;
            string parentName = plug.Host.Name;

            // Features are matched by name, and if names repeat, the first feature with the host's
            // name wins.
            IFeature mergedFeature = features.FirstOrDefault(f => f.Name == parentName);
            
            // Returns null when no feature has the host's name; otherwise GetPlug's result for the
            // user name is passed through as it is.
            return mergedFeature == null
                ? null
                : mergedFeature.GetPlug(userName);
        }
        
        static ISocket FindHostedSocketByName(ISocket socket, IFeature[] features)
        {
            string userName = socket.UserName;
            string parentName = socket.Host.Name;
            
            IFeature mergedFeature = features.FirstOrDefault(f => f.Name == parentName);
            
            return mergedFeature == null
                ? null
                : mergedFeature.GetSocket(userName);
        }

        public IFeature[] Features
        {
            get;
            private set;
        }

        public Reference.ConnectorPair[] ConnectorPairs
        {
            get;
            private set;
        }

        public DALLETRA.ViewModel.Workspace.Workspace Workspace
        {
            get;
            private set;
        }
    }
}

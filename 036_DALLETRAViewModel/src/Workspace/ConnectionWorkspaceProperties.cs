/*
 * Records enough about one connection to find it again inside a rebuilt feature group. The
 * constructor stores the host feature names and user names of the socket and plug. It also stores
 * four flags saying whether either end is the group's own input or output, or one of its inner
 * connectors. The two ExtractSubject overloads use these values to resolve the socket and plug and
 * rebuild the Connection. Matches compares two records either by subject or by all stored values.
 */
using System;
using System.Linq;
using System.Windows;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Connections;

namespace DALLETRA.ViewModel.Workspace
{
    [Serializable]
    internal sealed class ConnectionWorkspaceProperties : FrameworkComponentWorkspaceProperties
    {
        public ConnectionWorkspaceProperties(IFeatureGroup placeholder, Connection subject)
            : base(placeholder, subject)
        {
            // The flag tests run before the names are read. A placeholder that is not the matching
            // group kind leaves the related flags false.
            TestForInputOutputGroupConnectors(subject, placeholder as IInputOutputGroup);
            TestForInwardFacingConnectors(subject, placeholder as IConfigurableFeatureGroup);

            ISocket socket = subject.Socket;
            // Hosts are identified by Name but connectors by UserName, and the lookups in
            // ExtractSubject use the same pairing.
            SocketHostName = socket.Host.Name;
            SocketName = socket.UserName;

            IPlug plug = subject.Plug;
            PlugHostName = plug.Host.Name;
            PlugName = plug.UserName;
        }

        private void TestForInputOutputGroupConnectors(Connection subject, IInputOutputGroup group)
        {
            // This is a reference comparison: the flag is set only when the connection's socket is
            // the group's Input object itself, and likewise for the plug and Output.
            IsInputConnector = group != null && subject.Socket == group.Input;
            IsOutputConnector = group != null && subject.Plug == group.Output;
        }

        private void TestForInwardFacingConnectors(Connection subject, IConfigurableFeatureGroup group)
        {
            // Membership of InnerSockets or InnerPlugs sets the inward-facing flags.
            IsInwardFacingInputConnector = group != null && group.InnerSockets.Contains(subject.Socket);
            IsInwardFacingOutputConnector = group != null && group.InnerPlugs.Contains(subject.Plug);
        }

        public bool IsInputConnector
        {
            get { return m_isInputConnector; }
            private set
            {
                m_isInputConnector = value;
            }
        }
        private bool m_isInputConnector;

        public bool IsInwardFacingInputConnector
        {
            get { return m_isInwardFacingInputConnector; }
            private set { m_isInwardFacingInputConnector = value; }
        }
        private bool m_isInwardFacingInputConnector;

        public string SocketHostName
        {
            get { return m_socketHostName; }
            private set
            {
                m_socketHostName = value;
            }
        }
        private string m_socketHostName;

        public string SocketName
        {
            get { return m_socketName; }
            private set
            {
                m_socketName = value;
            }
        }
        private string m_socketName;

        public bool IsOutputConnector
        {
            get { return m_isOutputConnector; }
            private set
            {
                m_isOutputConnector = value;
            }
        }
        private bool m_isOutputConnector;

        public bool IsInwardFacingOutputConnector
        {
            get { return m_isInwardFacingOutputConnector; }
            private set { m_isInwardFacingOutputConnector = value; }
        }
        private bool m_isInwardFacingOutputConnector;

        public string PlugHostName
        {
            get { return m_plugHostName; }
            private set
            {
                m_plugHostName = value;
            }
        }
        private string m_plugHostName;

        public string PlugName
        {
            get { return m_plugName; }
            private set
            {
                m_plugName = value;
            }
        }
        private string m_plugName;

        /// <summary>
        /// Not set by the constructor and not compared by Matches.
        /// </summary>
        public Point[] ShapePoints
        {
            get { return m_points; }
            set { m_points = value; }
        }
        private Point[] m_points;

        protected override WorkspacePropertiesHydrationResult ExtractSubject(IFeatureGroup placeholder, out object subject)
        {
            subject = null;

            // A missing placeholder or a null feature array is reported as Pending rather than
            // NotRecognised.
            IFeature[] childFeatures = placeholder == null ? null : placeholder.GetFeatures();
            if (childFeatures == null)
            {
                return WorkspacePropertiesHydrationResult.Pending;
            }

            IInputOutputGroup inputOutputGroup = placeholder as IInputOutputGroup;
            IConfigurableFeatureGroup configurableFeatureGroup = placeholder as IConfigurableFeatureGroup;
            string socketName = SocketName;
            string plugName = PlugName;

            // Each end is resolved by the first lookup that succeeds: the group's own connector,
            // then an inner connector by user name, then the connector on the child feature with
            // the stored host name. The first two steps apply only when their flag was recorded.
            // So a connection that began on a child never binds to the group's connectors, even if
            // the names match.
            ISocket input = GetInputOutputGroupInput(inputOutputGroup, socketName) ?? GetInwardFacingInput(configurableFeatureGroup, socketName) ?? GetFeatureOutput(childFeatures, SocketHostName, socketName);
            IPlug output = GetInputOutputGroupOutput(inputOutputGroup, plugName) ?? GetInwardFacingOutput(configurableFeatureGroup, plugName) ?? GetFeatureInput(childFeatures, PlugHostName, plugName);

            // Both ends must be found. If either is null, no connection is created and
            // NotRecognised is returned.
            subject = input != null && output != null ? Connection.Create(input, output) : null;

            if (subject != null)
            {
                return WorkspacePropertiesHydrationResult.Hydrated;
            }

            return WorkspacePropertiesHydrationResult.NotRecognised;
        }

        private ISocket GetInputOutputGroupInput(IInputOutputGroup group, string userName)
        {
            ISocket input = null;
            if (IsInputConnector && group != null)
            {
                ISocket iinput = group.Input;
                // The group's Input is returned only if its user name still equals the recorded
                // one. A renamed input falls through to the next lookup.
                if (iinput != null && iinput.UserName == userName)
                {
                    input = group.Input;
                }
            }

            return input;
        }

        private ISocket GetInwardFacingInput(IConfigurableFeatureGroup group, string userName)
        {
            ISocket input = null;
            if (IsInwardFacingInputConnector && group != null)
            {
                input = group.InnerSockets.FirstOrDefault(s => s.UserName == userName);
            }

            return input;
        }

        private ISocket GetFeatureOutput(IFeature[] childFeatures, string hostName, string userName)
        {
            ISocket output = null;
            // The first child with the recorded host name is used. If there are duplicates, later
            // children are never searched.
            IFeature host = childFeatures.FirstOrDefault(f => f.Name == hostName);
            if (host != null)
            {
                output = host.GetSocket(userName);
            }
            return output;
        }

        private IPlug GetInputOutputGroupOutput(IInputOutputGroup group, string userName)
        {
            IPlug output = null;
            if (IsOutputConnector && group != null)
            {
                IPlug ioutput = group.Output;
                if (ioutput != null && ioutput.UserName == userName)
                {
                    output = group.Output;
                }
            }

            return output;
        }

        private IPlug GetInwardFacingOutput(IConfigurableFeatureGroup group, string userName)
        {
            IPlug output = null;
            if (IsInwardFacingOutputConnector && group != null)
            {
                output = group.InnerPlugs.FirstOrDefault(s => s.UserName == userName);
            }

            return output;
        }

        private IPlug GetFeatureInput(IFeature[] childFeatures, string hostName, string userName)
        {
            IPlug output = null;
            IFeature host = childFeatures.FirstOrDefault(f => f.Name == hostName);
            if (host != null)
            {
                output = host.GetPlug(userName);
            }
            return output;
        }

        /// <summary>
        /// Resolves both ends only among the given features, ignoring the group connectors and the
        /// flags. It accepts the connection only if one connector pair holds exactly that socket
        /// and plug. For example, with a socket on feature A and a plug on feature B, a pair of A's
        /// socket and B's plug yields Hydrated, and without such a pair the result is
        /// NotRecognised.
        /// </summary>
        protected override WorkspacePropertiesHydrationResult ExtractSubject(IFeature[] features, Reference.ConnectorPair[] connectorPairs, out object subject)
        {
            IFeature socketHost = features.FirstOrDefault(f => f.Name == SocketHostName);
            ISocket socket = socketHost == null ? null : socketHost.GetSocket(SocketName);
            IFeature plugHost = features.FirstOrDefault(f => f.Name == PlugHostName);
            IPlug plug = plugHost == null ? null : plugHost.GetPlug(PlugName);

            foreach (Reference.ConnectorPair pair in connectorPairs)
            {
                if (pair.Socket == socket && pair.Plug == plug)
                {
                    subject = Connection.Create(socket, plug);
                    return WorkspacePropertiesHydrationResult.Hydrated;
                }
            }

            subject = null;
            return WorkspacePropertiesHydrationResult.NotRecognised;
        }

        public override bool Matches(WorkspaceProperties other)
        {
            ConnectionWorkspaceProperties other2 = other as ConnectionWorkspaceProperties;

            // Because && binds tighter than ||, the result is true when the other record's subject
            // is non-null and equal to this one's, or when all four flags and all four names
            // agree.
            bool result =
                   other2 != null
                && (other2.Subject != null && other2.Subject == Subject
                || other2.IsInputConnector == IsInputConnector
                && other2.IsOutputConnector == IsOutputConnector
                && other2.IsInwardFacingInputConnector == IsInwardFacingInputConnector
                && other2.IsInwardFacingOutputConnector == IsInwardFacingOutputConnector
                && other2.PlugHostName == PlugHostName
                && other2.PlugName == PlugName
                && other2.SocketHostName == SocketHostName
                && other2.SocketName == SocketName);

            return result;
        }
    }
}

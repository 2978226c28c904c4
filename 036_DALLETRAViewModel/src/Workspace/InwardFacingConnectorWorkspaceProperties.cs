/*
 * Workspace properties for a connector inside a configurable feature group, identified by the
 * group's name and the connector's user name. Both ExtractSubject overloads find the connector by
 * searching the group's inner plugs and sockets for that user name. One overload starts from a
 * placeholder and the other from a feature list searched by group name. Renaming the placeholder
 * updates the stored group name so that later lookups follow it.
 */
using System;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Workspace;

namespace DALLETRA.ViewModel.Workspace
{
    [Serializable]
    sealed class InwardFacingConnectorWorkspaceProperties : FrameworkComponentWorkspaceProperties
    {
        string m_groupName;
        string m_userName;

        public InwardFacingConnectorWorkspaceProperties(
            IConfigurableFeatureGroup host, IConnector subject)
            : base(host, subject)
        {
            m_groupName = host.Name;
            UserName = subject.UserName;
        }
        
        public string UserName
        {
            get { return m_userName; }
            private set { m_userName = value; }
        }

        protected override WorkspacePropertiesHydrationResult ExtractSubject(
            IFeatureGroup placeholder,
            out object subject)
        {
            // A placeholder that is not a configurable group gives a null group and therefore
            // NotRecognised; only a null placeholder yields Pending.
            subject = ExtractSubject(placeholder as IConfigurableFeatureGroup);
            
            if (placeholder == null)
            {
                return WorkspacePropertiesHydrationResult.Pending;
            }

            return subject == null
                ? WorkspacePropertiesHydrationResult.NotRecognised
                : WorkspacePropertiesHydrationResult.Hydrated;
        }

        protected override WorkspacePropertiesHydrationResult ExtractSubject(
            IFeature[] features,
            Reference.ConnectorPair[] connectorPairs,
            out object subject)
        {
            IConfigurableFeatureGroup group = features.OfType<IConfigurableFeatureGroup>()
                .FirstOrDefault(p => p.Name == m_groupName);

            subject = ExtractSubject(group);

            if (subject != null)
            {
                return WorkspacePropertiesHydrationResult.Hydrated;
            }
            
            return WorkspacePropertiesHydrationResult.NotRecognised;
        }

        object ExtractSubject(IConfigurableFeatureGroup group)
        {
            object subject = null;
            if (group != null)
            {
                // Plugs are searched before sockets, so if a plug and a socket share the user
                // name, the plug is returned.
                subject = group.InnerPlugs.Cast<IConnector>()
                    .Concat(group.InnerSockets)
                    .FirstOrDefault(c => c.UserName == UserName);
            }

            return subject;
        }

        public override void PlaceholderNameChanged(string name)
        {
            base.PlaceholderNameChanged(name);

            m_groupName = name;
        }

        public override bool Matches(WorkspaceProperties other)
        {
            InwardFacingConnectorWorkspaceProperties o = other as InwardFacingConnectorWorkspaceProperties;
            // Because && binds tighter than ||, the other object must be the same type, and then
            // either both subjects are the same non-null object or the user names are equal.
            return o != null && (o.Subject != null && o.Subject == Subject || o.UserName == UserName);
        }
    }
}

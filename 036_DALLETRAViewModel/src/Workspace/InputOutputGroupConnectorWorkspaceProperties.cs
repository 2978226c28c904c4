using System;
using System.Linq;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.Workspace
{
    /// <summary>
    /// Represents the properties related to a connector (that belongs to a normally
    /// hidden group) in the workspace (eg a bounding rectangle and outline colour).
    /// </summary>
    [Serializable]
    sealed class InputOutputGroupConnectorWorkspaceProperties : FrameworkComponentWorkspaceProperties
    {
        /// <summary>
        /// The name of this group of this connector.
        /// </summary>
        string m_groupName;

        /// <summary>
        /// The user name of this connector.
        /// </summary>
        string m_userName;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputOutputGroupConnectorWorkspaceProperties"/> based on the specified
        /// <see cref="IInputOutputGroup"/> and <see cref="IConnector"/>.
        /// </summary>
        /// <param name="host">The containing framework group with which these properties are associated.</param>
        /// <param name="subject">The framework feature to which these properties apply.</param>
        public InputOutputGroupConnectorWorkspaceProperties(IInputOutputGroup host, IConnector subject)
            : base(host, subject)
        {
            // The group name is captured now because, after reloading, the connector is located by
            // its group name and then by its own user name.
            m_groupName = host.Name;
            UserName = subject.UserName;
        }

        /// <summary>
        /// Gets the user name of this connector.
        /// </summary>
        public string UserName
        {
            get
            {
                return m_userName;
            }
            private set
            {
                m_userName = value;
            }
        }

        /// <summary>
        /// Extracts the hydrated subject (eg an <see cref="IConnector"/> from the newly created <paramref name="placeholder"/>.
        /// </summary>
        /// <param name="placeholder">The framework group that was just created from the metadata capture.</param>
        /// <param name="subject">The extracted subject.</param>
        /// <returns>The hydration result.</returns>
        protected override WorkspacePropertiesHydrationResult ExtractSubject(IFeatureGroup placeholder, out object subject)
        {
            // A placeholder that is not an input/output group reaches the helper as null and
            // yields a null subject.
            subject = ExtractSubject(placeholder as IInputOutputGroup);
            // No placeholder means the group does not exist yet, so hydration waits; a group
            // without a matching connector is reported as not recognised.
            return placeholder == null
                ? WorkspacePropertiesHydrationResult.Pending
                : subject == null
                    ? WorkspacePropertiesHydrationResult.NotRecognised : WorkspacePropertiesHydrationResult.Hydrated;
        }

        /// <summary>
        /// Extracts the hydrated subject (eg an <see cref="IConnector"/>) from a collection of features.
        /// </summary>
        /// <param name="features">The features which may contain a hydrated subject.</param>
        /// <param name="connectorPairs">The connector pairs associated with the features (may be empty).</param>
        /// <param name="subject">The extracted subject.</param>
        /// <returns>The hydration result.</returns>
        protected override WorkspacePropertiesHydrationResult ExtractSubject(IFeature[] features, ConnectorPair[] connectorPairs, out object subject)
        {
            // The first group whose name matches is used; if several share a name, later ones are
            // never tried.
            var group = features.OfType<IInputOutputGroup>().FirstOrDefault(p => p.Name == m_groupName);
            subject = ExtractSubject(group);
            return subject == null ? WorkspacePropertiesHydrationResult.NotRecognised : WorkspacePropertiesHydrationResult.Hydrated;
        }

        object ExtractSubject(IInputOutputGroup group)
        {
            object subject = null;
            if (group != null)
            {
                // The input is checked before the output, so when both ends share the user name
                // the input wins.
                if (group.Input.UserName == UserName)
                {
                    subject = group.Input;
                }
                else if (group.Output.UserName == UserName)
                {
                    subject = group.Output;
                }
            }

            return subject;
        }

        /// <summary>
        /// Called when the placeholder framework object has had a name change.  If a placeholder object is required
        /// before completing hydration then it should be updated accordingly.
        /// </summary>
        /// <param name="name">The new name of the placeholder object.</param>
        /// <remarks>This method allows us to handle existing named script references that may have been renamed
        /// after the workspace was saved</remarks>
        public override void PlaceholderNameChanged(string name)
        {
            base.PlaceholderNameChanged(name);
            // The stored group name follows the rename, so the later search by name finds the
            // renamed group instead of failing.
            m_groupName = name;
        }

        /// <summary>
        /// Determines if these properties match the other.  This is used for attribute comparisons which do not depend
        /// upon hydration.
        /// </summary>
        /// <param name="other">The other properties to which this instance should be compared.</param>
        /// <returns>True if these properties match the others, otherwise false.</returns>
        public override bool Matches(WorkspaceProperties other)
        {
            var groupProperties = other as InputOutputGroupConnectorWorkspaceProperties;
            // Properties match when both refer to the same hydrated connector, or otherwise when
            // the user names are equal; the group name is not compared, so equal user names in
            // different groups also match.
            return groupProperties != null
                && (groupProperties.Subject != null && groupProperties.Subject == Subject
                    || groupProperties.UserName == UserName);
        }
    }
}

/*
 * Holds a feature-group view's workspace state (zoom, scroll offsets and open flag) as a
 * serializable record, keyed by the group's name so it can be reattached to a live group later.
 * The constructor passes the group as both base arguments and records its name. The two
 * ExtractSubject overrides resolve the subject in two ways: from a single placeholder whose name
 * must match, or by searching a feature array for a group with that name. They report Hydrated,
 * Pending or NotRecognised. PlaceholderNameChanged keeps the stored name in step with renames.
 * Matches treats two records as the same view when they share a subject or a name.
 */
namespace DALLETRA.ViewModel.Workspace
{
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Reference;
    using System;
    using System.Linq;

    [Serializable]
    internal sealed class FeatureGroupViewWorkspaceProperties : WorkspaceProperties
    {
        private string m_featureGroupName;
        private double m_zoomFactor;
        private double m_horizontalOffset;
        private double m_verticalOffset;
        private bool m_isOpen;

        public FeatureGroupViewWorkspaceProperties(IFeatureGroup subject)
            : base(subject, subject)
        {
            // The name captured here is what both ExtractSubject overrides later compare against.
            FeatureGroupName = subject.Name;
        }

        public string FeatureGroupName
        {
            get
            {
                return m_featureGroupName;
            }

            private set
            {
                m_featureGroupName = value;
            }
        }

        public double ZoomFactor
        {
            get
            {
                return m_zoomFactor;
            }

            set
            {
                m_zoomFactor = value;
            }
        }

        public double HorizontalOffset
        {
            get
            {
                return m_horizontalOffset;
            }

            set
            {
                m_horizontalOffset = value;
            }
        }

        public double VerticalOffset
        {
            get
            {
                return m_verticalOffset;
            }

            set
            {
                m_verticalOffset = value;
            }
        }

        public bool IsOpen
        {
            get
            {
                return m_isOpen;
            }

            set
            {
                m_isOpen = value;
            }
        }

        protected override WorkspacePropertiesHydrationResult ExtractSubject(IFeatureGroup placeholder, out object subject)
        {
            // Subject is set only when the placeholder's name equals the stored name. A null
            // placeholder returns Pending, and a placeholder with a different name returns
            // NotRecognised.
            subject = placeholder != null && placeholder.Name == FeatureGroupName ? placeholder : null;

            if (placeholder == null)
            {
                return WorkspacePropertiesHydrationResult.Pending;
            }
            else if (subject == null)
            {
                return WorkspacePropertiesHydrationResult.NotRecognised;
            }
            else
            {
                return WorkspacePropertiesHydrationResult.Hydrated;
            }
        }

        protected override WorkspacePropertiesHydrationResult ExtractSubject(IFeature[] features, ConnectorPair[] connectorPairs, out object subject)
        {
            // Only features that are IFeatureGroup are searched, and the first name match wins;
            // connectorPairs play no part here.
            subject = features.OfType<IFeatureGroup>().FirstOrDefault(p => p.Name == FeatureGroupName);

            if (subject != null)
            {
                return WorkspacePropertiesHydrationResult.Hydrated;
            }

            return WorkspacePropertiesHydrationResult.NotRecognised;
        }

        public override void PlaceholderNameChanged(string name)
        {
            base.PlaceholderNameChanged(name);
            // Base handling runs first, then the stored name is updated so that name matching in
            // ExtractSubject and Matches follows the rename.
            FeatureGroupName = name;
        }

        public override bool Matches(WorkspaceProperties other)
        {
            var fgvProperties = other as FeatureGroupViewWorkspaceProperties;
            // A non-null shared subject matches by reference. Otherwise equal names are enough, so
            // two records with different subjects still match when their names are equal.
            return fgvProperties != null && ((fgvProperties.Subject != null && fgvProperties.Subject == Subject) || fgvProperties.FeatureGroupName == FeatureGroupName);
        }
    }
}

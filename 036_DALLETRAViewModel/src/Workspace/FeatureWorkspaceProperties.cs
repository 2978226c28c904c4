/*
 * Workspace record that links saved properties to a feature by its name as well as by object. The
 * two ExtractSubject overloads look that name up either in a placeholder group's features or in a
 * given feature array, and report whether the lookup is pending, found or not recognised. Matches
 * treats two records as the same if they share a subject object or have equal feature names.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.ViewModel.Reference;
using System.Diagnostics.CodeAnalysis;

namespace DALLETRA.ViewModel.Workspace
{
    [Serializable, SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly",
        Justification = "Workcarefully designed to keep to the rules of XML serialization.")]
    internal sealed class FeatureWorkspaceProperties : FrameworkComponentWorkspaceProperties
    {
        private string m_featureName;

        public FeatureWorkspaceProperties(IFeatureGroup placeholder, IFeature subject)
            : base(placeholder, subject)
        {
            // The name is captured once, so later renames of the subject are not reflected in this
            // record.
            FeatureName = subject.Name;
        }

        public string FeatureName
        {
            get
            {
                return m_featureName;
            }
            private set
            {
                m_featureName = value;
            }
        }

        protected override WorkspacePropertiesHydrationResult ExtractSubject(IFeatureGroup placeholder, out object subject)
        {
            subject = null;
            // A null placeholder and a null feature list both give Pending rather than
            // NotRecognised.
            IFeature[] features = (placeholder == null) ? null : placeholder.GetFeatures();

            if (null == features)
            {
                return WorkspacePropertiesHydrationResult.Pending;
            }

            string name = FeatureName;
            // The first feature with the stored name wins, so when names are duplicated any later
            // features with that name are never chosen.
            subject = features.FirstOrDefault(f => (f.Name == name));

            if (null != subject)
            {
                return WorkspacePropertiesHydrationResult.Hydrated;
            }

            return WorkspacePropertiesHydrationResult.NotRecognised;
        }

        protected override WorkspacePropertiesHydrationResult ExtractSubject(IFeature[] features,
            ConnectorPair[] connectorPairs, out object subject)
        {
            // Unlike the placeholder overload, this one has no Pending outcome: it finds either a
            // named match or nothing.
            subject = features.FirstOrDefault(f => (f.Name == FeatureName));


            if (null != subject)
            {
                return WorkspacePropertiesHydrationResult.Hydrated;
            }

            return WorkspacePropertiesHydrationResult.NotRecognised;
        }

        public override bool Matches(WorkspaceProperties other)
        {
            FeatureWorkspaceProperties fwp = other as FeatureWorkspaceProperties;
            
            // Records with different subject objects still match when their feature names are
            // equal, and two records with null subjects match whenever their names are equal,
            // including when both names are null.
            return ((fwp != null) &&
            (((fwp.Subject != null) && (fwp.Subject == Subject)) || (fwp.FeatureName == FeatureName)));
        }
    }
}

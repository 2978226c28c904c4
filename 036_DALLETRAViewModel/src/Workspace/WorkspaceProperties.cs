using System;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Common;
using DALLETRA.ViewModel.Reference;
using System.Windows;

namespace DALLETRA.ViewModel.Workspace
{
    /// <summary>
    /// Represents the properties of a canvas item for a subject
    /// </summary>
    [Serializable]
    public abstract class WorkspaceProperties
    {
        /// <summary>
        /// The placeholder that represents the subject model.
        /// </summary>
        [NonSerialized]
        private IFeatureGroup m_placeholder;
        /// <summary>
        /// Not serialized, so after deserialization both the placeholder and the subject are null
        /// until Hydrate sets the subject; the Placeholder setter is bypassed at that point.
        /// </summary>
        [NonSerialized]
        private object m_subject;

        /// <summary>
        /// Extracts the subject object from the groupto which this object belongs
        /// </summary>
        /// <param name="placeholder"></param>
        /// <param name="subject"></param>
        /// <returns></returns>
        protected abstract WorkspacePropertiesHydrationResult ExtractSubject(IFeatureGroup placeholder, out object subject);
        /// <summary>
        /// Extracts the subject object from the groupto which this object belongs
        /// </summary>
        /// <param name="features"></param>
        /// <param name="connectorPairs"></param>
        /// <param name="subject"></param>
        /// <returns></returns>
        protected abstract WorkspacePropertiesHydrationResult ExtractSubject(IFeature[] features, ConnectorPair[] connectorPairs, out object subject);

        /// <summary>
        /// Returns whether the other WorkspaceProperties candidate matches this properties object
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public abstract bool Matches(WorkspaceProperties other);

        /// <param name="placeholder"></param>
        /// <param name="subject"></param>
        protected WorkspaceProperties(IFeatureGroup placeholder, object subject)
        {
            // Placeholder rejects null, so a derived constructor cannot pass a null group; a null
            // subject is allowed and later filled in by Hydrate.
            Placeholder = placeholder;
            Subject = subject;
        }

        /// <summary>
        /// The placeholder that represents the subject model.
        /// </summary>
        public IFeatureGroup Placeholder
        {
            get { return m_placeholder; }
            private set
            {
                ArgumentValidator.CheckForNullReference(value, "value");
                m_placeholder = value;
            }
        }

        /// <summary>
        /// The subject element connected to this placeholder.
        /// Can be updated when the group is synchronized
        /// </summary>
        public object Subject
        {
            get { return m_subject; }
            private set
            {
                m_subject = value;
            }
        }

        /// <summary>
        /// Hydrates this object
        /// </summary>
        /// <param name="placeholder"></param>
        /// <returns></returns>
        public WorkspacePropertiesHydrationResult Hydrate(IFeatureGroup placeholder)
        {
            WorkspacePropertiesHydrationResult result;
            // A subject that is already present is kept and reported as Hydrated without checking
            // the placeholder passed in, so hydrating again is a no-op.
            if (Subject == null)
            {
                object subject;
                result = ExtractSubject(placeholder, out subject);
                // The subject is stored only on success; on any other result it stays null so a
                // later call can try again.
                if (result == WorkspacePropertiesHydrationResult.Hydrated)
                    Subject = subject;
            }
            else
                result = WorkspacePropertiesHydrationResult.Hydrated;

            return result;
        }

        /// <summary>
        /// Hydrates this object
        /// </summary>
        /// <returns></returns>
        public WorkspacePropertiesHydrationResult Hydrate(IFeature[] features, ConnectorPair[] connectorPairs)
        {
            WorkspacePropertiesHydrationResult result;
            // Same rule as the group overload: extraction from the features and connector pairs
            // happens only while no subject is set.
            if (Subject == null)
            {
                object subject;
                result = ExtractSubject(features, connectorPairs, out subject);
                if (result == WorkspacePropertiesHydrationResult.Hydrated)
                    Subject = subject;
            }
            else
                result = WorkspacePropertiesHydrationResult.Hydrated;

            return result;
        }

        /// <summary>
        /// Implemented by *change-aware* derivates of WorkspaceProperties. Raised when feature representing connectable source or target changed its name.
        /// </summary>
        /// <param name="name"></param>
        public virtual void PlaceholderNameChanged(string name)
        {
        }
    }



    /// <summary>
    /// Properties for a canvasitem that represents a FrameworkComponent
    /// </summary>
    [Serializable]
    abstract class FrameworkComponentWorkspaceProperties : WorkspaceProperties
    {
        /// <summary>
        /// The top left point of the layout
        /// </summary>
        private Point m_topLeft;
        /// <summary>
        /// The ZOrder of the item
        /// </summary>
        private int m_zOrder;

        protected FrameworkComponentWorkspaceProperties(IFeatureGroup placeholder, object subject)
            : base(placeholder, subject) { }

        /// <summary>
        /// Gets or sets the top left point of the layout
        /// </summary>
        public Point TopLeft
        {
            get { return m_topLeft; }
            set { m_topLeft = value; }
        }

        /// <summary>
        /// Gets or sets the ZOrder of the item
        /// </summary>
        public int ZOrder
        {
            get { return m_zOrder; }
            set { m_zOrder = value; }
        }
    }
}

using System;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// Event arguments for the <see cref="DALLETRA.TransformFramework.Server.IFeatureGroup"/> added and removed events.
    /// </summary>
    [Serializable]
    public class FeatureGroupEventArgs : EventArgs
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="FeatureGroupEventArgs"/> class.
        /// </summary>
        public FeatureGroupEventArgs()
        {
        }

        /// <summary>
        /// The feature that has been added or removed.
        /// </summary>
        public DALLETRA.TransformFramework.Server.IFeature Feature
        {
            // Null until a caller sets it, because the parameterless constructor leaves it
            // unassigned.
            get;
            set;
        }
    }

}

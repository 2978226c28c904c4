using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Connections.Utilities;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Utilities
{
    /// <summary>
    /// Defines extension methods which are applicable to an <see cref="IFeature"/> and to the
    /// features above and beside it.
    /// </summary>
    public static class FeatureExtensions
    {
        /// <summary>
        /// Gets the sockets followed by the plugs of the specified <see cref="IConnectable"/>.
        /// </summary>
        public static IConnector[] GetConnectors(this IConnectable connectable)
        {
            return connectable.GetSockets().Cast<IConnector>().Concat(connectable.GetPlugs()).ToArray();
        }

        /// <summary>
        /// Gets every <see cref="Connection"/> made to a socket or plug of the specified feature.
        /// </summary>
        public static Connection[] GetConnections(this IFeature feature)
        {
            return feature.GetConnectors().SelectMany(c => c.GetConnections()).ToArray();
        }

        /// <summary>
        /// Gets the connections that join the specified features to each other.
        /// </summary>
        public static Connection[] GetInterconnections(this IFeature[] features)
        {
            return features
                .SelectMany(f => f.GetSockets())
                .SelectMany(s => s.GetPlugs().Select(p => Connection.Create(s, p)))
                .Where(c => features.Contains(c.Plug.Host))
                .ToArray();
        }

        /// <summary>
        /// Gets the nearest project above the specified feature, or <c>null</c> if there is none.
        /// </summary>
        public static IProject GetContainingProject(this IFeature feature)
        {
            return Feature.FindInFeatureHierarchy<IProject>(feature.Parent);
        }

        /// <summary>
        /// Gets the parent of the specified group.
        /// </summary>
        public static IFeatureGroup GetParent(this IFeatureGroup group)
        {
            return group.Parent;
        }

        /// <summary>
        /// Gets the topmost group above the specified group, or the group itself if it has no
        /// parent.
        /// </summary>
        public static IFeatureGroup GetRoot(this IFeatureGroup group)
        {
            while (group.Parent != null)
            {
                group = group.Parent;
            }
            return group;
        }

        /// <summary>
        /// Gets whether the specified feature is <paramref name="ancestor"/> or lies beneath it.
        /// </summary>
        public static bool IsOrIsDescendantOf(this IFeature feature, IFeature ancestor)
        {
            return feature.FindEquivalentOrAncestor(new[] { ancestor }) != null;
        }

        /// <summary>
        /// Gets the first of <paramref name="features"/> that is the specified feature or one of
        /// its ancestors, searching from the feature upwards; <c>null</c> if there is none.
        /// </summary>
        public static IFeature FindEquivalentOrAncestor(this IFeature feature, IFeature[] features)
        {
            for (IFeature current = feature; current != null; current = current.Parent)
            {
                if (features.Contains(current))
                {
                    return current;
                }
            }
            return null;
        }
    }
}

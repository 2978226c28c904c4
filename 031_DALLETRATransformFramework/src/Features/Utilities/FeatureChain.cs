using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Utilities
{
    /// <summary>
    /// Describes a chain of features.
    /// </summary>
    [Serializable]
    public sealed class FeatureChain : ICloneable
    {
        /// <summary>
        /// Initialises a new <see cref="FeatureChain"/> instance.
        /// </summary>
        public FeatureChain()
        {
            // The hash is computed for the empty chain too, so GetHashCode is valid before the
            // first Add.
            CalculateHashCode();
        }

        /// <summary>
        /// Gets the links in the current <see cref="FeatureChain"/>.
        /// </summary>
        public FeatureChainLink[] Links
        {
            // This returns a copy of the list, but the links themselves are shared, and Add may
            // rewire their Plug and Socket.
            get { return m_links.ToArray(); }
        }

        /// <summary>
        /// Gets an array of both <see cref="FeatureChainLink"/>s and <see cref="Connection"/>s in the chain,
        /// with each <see cref="Connection"/> being <b>between</b> each adjacent pair of links.
        /// </summary>
        public object[] LinksAndConnections
        {
            get
            {
                var links = Links;
                var numOfLinks = links.Length;
                if (numOfLinks == 0)
                {
                    return new object[0];
                }

                // There is one connection fewer than there are links. For example, links L0, L1,
                // L2 give [L0, C01, L1, C12, L2].
                var numOfFeatures = numOfLinks - 1;
                var retList = new List<object>((numOfLinks * 2) + 1);

                for (int i = 0; i < numOfFeatures; i++)
                {
                    retList.Add(links[i]);
                    // Each connection runs from the socket of link i to the plug of link i+1.
                    retList.Add(Connection.Create(links[i].Socket, links[i + 1].Plug));
                }

                // The last link is added after the loop, so a one-link chain returns just that
                // link.
                retList.Add(links[numOfFeatures]);
                return retList.ToArray();
            }
        }

        /// <summary>
        /// Gets an array of all the <see cref="IFeature"/>s in the current chain.
        /// </summary>
        public IFeature[] Features
        {
            get
            {
                return Links.Select(l => l.Feature).ToArray();
            }
        }

        /// <summary>
        /// Gets the <see cref="Connection"/>s from the current <see cref="FeatureChain"/>.
        /// </summary>
        public Connection[] Connections
        {
            get
            {
                var links = Links;
                var numOfLinks = links.Length;
                if (numOfLinks == 0)
                {
                    return new Connection[0];
                }

                var numOfFeatures = numOfLinks - 1;
                var retList = new List<Connection>(numOfFeatures);

                for (int i = 0; i < numOfFeatures; i++)
                {
                    retList.Add(Connection.Create(links[i].Socket, links[i + 1].Plug));
                }
                
                return retList.ToArray();
            }
        }

        /// <summary>
        /// Gets the number of features in the current <see cref="FeatureChain"/>.
        /// </summary>
        public int Count
        {
            get { return m_links.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the current <see cref="FeatureChain"/> is closed - that is,
        /// whether the head and tail are the same.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // Features are compared by reference. A single link never counts as closed.
                return (Count > 1 && m_links.First().Feature == m_links.Last().Feature);
            }
        }

        #region Public Methods

        /// <summary>
        /// Appends the specified feature to the current chain.
        /// </summary>
        /// <param name="link">The feature to append.</param>
        public bool Add(FeatureChainLink link)
        {
            var feature = link.Feature;
            // Add is rejected, leaving the chain unchanged, when the feature is null or a
            // ConnectorAdapter, when it is already present unless it is the head (which closes the
            // chain), or when the chain is already closed.
            if (feature == null || feature is ConnectorAdapter || (!IsFirstFeature(feature) && Contains(feature)) ||
                IsClosed)
            {
                return false;
            }

            m_links.Add(link);

            // The head link and the passed link are both changed in place here.
            if (IsClosed)
            {
                // Reference the head so that we adopt its socket and plug instead.
                m_links[0].Plug = link.Plug;
                link.Socket = m_links[0].Socket;
            }

            // The hash depends on the contents, so a chain must not be changed while it serves as
            // a hash key.
            CalculateHashCode();
            return true;
        }

        /// <summary>
        /// Returns a value indicating whether the current chain already contains the specified link.
        /// </summary>
        /// <param name="feature">The feature to search for.</param>
        /// <returns>If the current chain already contains the specified link,
        /// returns <b>true</b>; otherwise returns <b>false</b>.</returns>
        public bool Contains(IFeature feature)
        {
            return Links.Any(l => l.Feature == feature);
        }

        private bool IsFirstFeature(IFeature feature)
        {
            var firstLink = m_links.FirstOrDefault();
            return (firstLink != null && firstLink.Feature == feature);
        }

        private void CalculateHashCode()
        {
            // When the chain is closed, the first and last features are the same,
            // so the last link is left out of the hash code.
            var isClosed = IsClosed;

            // XOR does not depend on order, so any rotation of a closed chain hashes alike. Equals
            // relies on this to match rotations.
            m_hashCode = GetType().GetHashCode() ^ isClosed.GetHashCode();
            // The repeated head is skipped so it does not XOR itself out. For example, closed
            // A-B-A hashes as type ^ true ^ A ^ B.
            var numOfLinks = isClosed ? m_links.Count - 1 : m_links.Count;

            for (int i = 0; i < numOfLinks; i++)
            {
                m_hashCode ^= m_links[i].GetHashCode();
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to the current instance.
        /// </summary>
        /// <param name="obj">The <see cref="Object"/> to compare with
        /// the current <see cref="Object"/>.
        /// </param>
        /// <returns>
        /// <b>true</b> if the specified object is a <see cref="FeatureChain"/> with the same contents;
        /// otherwise <b>false</b>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var chain = obj as FeatureChain;
            var count = Count;
            // Different counts or hashes mean the chains cannot be equal, which avoids the
            // element-by-element walk.
            if (chain == null || chain.Count != count || chain.GetHashCode() != GetHashCode())
            {
                return false;
            }

            if (count == 0)
            {
                return true;
            }

            var thisChain = Links.ToList();
            var otherChain = chain.Links.ToList();

            // Find the what will become the first feature comparison.
            var mappedIndex = otherChain.IndexOf(thisChain[0]) + 1;

            // Ensure that it was found and if not at start, the other chain is closed (in which case a rotated
            // match may be found) or this chain is open (in which case start matching is required).
            if (mappedIndex <= 0 || (mappedIndex > 1 && !chain.IsClosed))
            {
                return false;
            }

            for (int i = 1; i < count; i++)
            {
                // When closed, index 0 repeats the last feature, so the wrap skips to 1. For
                // example, B-C-A-B against A-B-C-A starts at 2, then 3, then wraps to 1.
                if (mappedIndex == count)
                {
                    // We have gone past the first element of the other chain
                    // - wrap appropriately to get correct mapped feature in the parallel traversal.
                    mappedIndex = chain.IsClosed ? 1 : 0;
                }

                if (!thisChain[i].Equals(otherChain[mappedIndex++]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures
        /// like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            return m_hashCode;
        }

        /// <summary>
        /// Returns the name of the feature chain as a string.
        /// </summary>
        /// <returns>A <see cref="String"/> that represents the current <see cref="Object"/>.</returns>
        public override string ToString()
        {
            var builder = new StringBuilder();
            var links = Links;
            var max = links.Length - 1;

            if (max == -1)
            {
                // Empty.
                return string.Empty;
            }

            for (int i = 0; i < max; i++)
            {
                // For example, three links give "A - B - C".
                builder.AppendFormat("{0} - ", links[i].ToString());
            }

            builder.Append(links.Last().ToString());

            return builder.ToString();
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Creates a copy of the current <see cref="FeatureChain"/>.
        /// </summary>
        /// <returns>A copy of the current chain.</returns>
        public object Clone()
        {
            var retValue = new FeatureChain();
            // The hash is copied rather than recomputed, and links go straight into m_links, which
            // bypasses Add's checks and its Plug/Socket rewiring.
            retValue.m_hashCode = m_hashCode;

            foreach (var chainLink in Links)
            {
                retValue.m_links.Add(chainLink.Clone() as FeatureChainLink);
            }

            return retValue;
        }

        #endregion

        #region Private Members

        private readonly List<FeatureChainLink> m_links = new List<FeatureChainLink>();
        private int m_hashCode;

        #endregion
    }
}

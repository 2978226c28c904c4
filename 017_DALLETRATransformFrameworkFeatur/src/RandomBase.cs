using System;
using System.Threading;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features {
    /// <summary>Abstract base class for features the outputs pseudo-random values.</summary>
    [Serializable]
    [FeatureConnectorDescription("Get", typeof(TextResources), "FCD_RandomBase_Get")]
    public abstract class RandomBase : ConnectorHost {
        // caches
        [NonSerialized]
        private Random m_random;

        /// <summary>Initializes a new instance of the <see cref="RandomBase"/> class.</summary>
        protected RandomBase() {}

        /// <summary>Initializes a new instance of the <see cref="RandomBase"/> class.</summary>
        /// <param name="name">The least qualified name of the object.</param>
        protected RandomBase(string name) : base(name) {}

        /// <summary>Adds default plugs.</summary>
        protected override void AddDefaultPlugs() {
            // A single Get plug; the derived class decides which sockets receive the value.
            base.AddDefaultPlugs();
            AddPlug("Get", GetRandomNumber);
        }

        /// <summary>Gets the next random number and outputs it through the connected sockets.</summary>
        protected virtual void GetRandomNumber() {
            Random random = GetRandom();
            OutputRandomNumber(random);
        }

        /// <summary>When overridden in a derived class, generates the random values.</summary>
        /// <param name="random">The PRNG.</param>
        protected abstract void OutputRandomNumber(Random random);

        /// <summary>Gets the random number generator</summary>
        private Random GetRandom() {
            // Double-checked creation, so concurrent first calls share a single generator rather
            // than each seeding its own.
            if (m_random == null) {
                bool lockTaken = false;
                try {
                    Monitor.Enter(SyncLock, ref lockTaken);
                    if (m_random == null) {
                        var seed = GetSeed();
                        m_random = new Random(seed);
                    }
                } finally {
                    if (lockTaken)
                        Monitor.Exit(SyncLock);
                }
            }
            return m_random;
        }

        /// <summary>Gets the seed for the PRNG.</summary>
        /// <returns>The PRNG seed.</returns>
        private int GetSeed() {
            var name = GetHierarchicalName().ToString();
            // Mixing the hierarchical name into the tick count keeps features created within the
            // same tick from getting identical sequences.
            var seed = Environment.TickCount ^ name.GetHashCode();
            return seed;
        }
    }
}

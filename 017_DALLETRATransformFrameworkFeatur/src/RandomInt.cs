using System;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features {
    /// <summary>Outputs a pseudo-random integer.</summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_RandomInt", DescriptionKey = "Description_RandomInt")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_RandomInt_Out")]
    public class RandomInt : RandomBase {
        /// <summary>
        /// One below Int32.MaxValue, so that max + 1 in OutputRandomNumber cannot overflow.
        /// </summary>
        private const int UPPERBOUND = Int32.MaxValue - 1;

        // caches
        [NonSerialized]
        private ISocket m_outSocket;

        // state
        private int m_min = 0;
        private int m_max = UPPERBOUND;

        /// <summary>Initializes a new instance of the <see cref="RandomInt"/> class.</summary>
        public RandomInt() {}

        /// <summary>Initializes a new instance of the <see cref="RandomInt"/> class.</summary>
        /// <param name="name">The least qualified name of the object.</param>
        public RandomInt(string name) : base(name) {}

        /// <summary>Adds the default sockets.</summary>
        protected override void AddDefaultSockets() {
            base.AddDefaultSockets();
            AddSocket<int>("Out");
        }

        /// <summary>Gets the socket to where random values are outputted.</summary>
        protected ISocket OutSocket { get { return m_outSocket ?? (m_outSocket = GetSocketByName("Out")); } }

        /// <summary>Gets or sets the inclusive minimum random number outputted.</summary>
        /// <returns>The inclusive minimum random number outputted. The default is 0.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">If value &gt; <see cref="Max"/>.</exception>
        [LocalizedDescription(typeof(TextResources), "LD_RandomInt_Min")]
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        [DefaultValue(0)]
        public int Min {
            // Reads and writes of the bounds take SyncLock so each range check sees a consistent
            // pair.
            get { lock (SyncLock) return m_min; }
            set {
                lock (SyncLock) {
                    // Min may be set equal to Max but never above it; to move the range upward,
                    // raise Max first.
                    CheckRange(value, Max);
                    m_min = value;
                }
            }
        }

        /// <summary>Gets or sets the inclusive maximum random number outputted.</summary>
        /// <returns>The inclusive maximum random number outputted. The default is 2147483646.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">If value &lt; <see cref="Min"/>.</exception>
        [LocalizedDescription(typeof(TextResources), "LD_RandomInt_Max")]
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        [DefaultValue(UPPERBOUND)]
        public int Max {
            get { lock (SyncLock) return m_max; }
            set {
                lock (SyncLock) {
                    CheckRange(Min, value);
                    m_max = value;
                }
            }
        }

        /// <summary>Checks the range of the specified minimum and maximum values.</summary>
        /// <param name="min">The minimum number.</param>
        /// <param name="max">The maximum number.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// If <paramref name="min"/> &gt; <paramref name="max"/>, 
        /// <paramref name="min"/> &gt; <see cref="UPPERBOUND"/> or 
        /// <paramref name="max"/> &gt; <see cref="UPPERBOUND"/>.
        /// </exception>
        private void CheckRange(int min, int max) {
            // min <= max together with max <= UPPERBOUND already implies min <= UPPERBOUND.
            bool valid = min <= max && min <= UPPERBOUND && max <= UPPERBOUND;

            if (valid)
                return;

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>Triggers the output of a pseudo-random number through the <see cref="OutSocket"/> socket.</summary>
        /// <param name="random">The PRNG for the current seed. </param>
        protected override void OutputRandomNumber(Random random) {
            // Random.Next has an exclusive upper bound, so max is raised by one to make Max
            // inclusive; for example Min 1 and Max 6 call Next(1, 7).
            int min = m_min, max = m_max;

            // When min equals max it is left as is, and Next(min, min) returns min.
            if (max > min)
                max++;

            int num;
            // The generator is shared by concurrent Get calls and is not thread safe.
            lock (random)
                num = random.Next(min, max);
            TriggerSocket(OutSocket, num);
        }
    }
}

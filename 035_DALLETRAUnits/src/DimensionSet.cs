/*
 * Keeps a map from base-quantity type to an integer exponent, changing it by adding or subtracting
 * each Dimension's power and dropping any entry that reaches zero, so sets built in different ways
 * still compare equal. A lock object per instance guards every read and write of the map. The lock
 * isn't serialised, so it is rebuilt on deserialisation. Equality and hashing are based on
 * content, which lets one static cache map each distinct set to a display symbol built once from
 * BaseUnitAttribute symbols and superscript powers. The + and - operators only read their operands
 * and return a new set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALLETRA.Extensions;

namespace DALLETRA.Units
{
    [Serializable]
    public sealed class DimensionSet
    {
        /// <summary>
        /// Left null after deserialisation unless OnDeserializing recreates it, and a lock on null
        /// throws ArgumentNullException.
        /// </summary>
        [NonSerialized]
        private object m_lockObj;

        public DimensionSet()
        {
            Initialise();
        }

        [System.Runtime.Serialization.OnDeserializing]
        private void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            Initialise();
        }

        private void Initialise()
        {
            m_lockObj = new object();
        }

        /// <summary>
        /// Shared by all instances and locked on itself; it relies on the content-based Equals and
        /// GetHashCode below, so equal sets share one cached symbol.
        /// </summary>
        private static readonly Dictionary<DimensionSet, string> s_symbols = 
            new Dictionary<DimensionSet, string>();

        /// <summary>
        /// Holds only non-zero exponents, because Merge removes any key whose total becomes zero.
        /// </summary>
        private Dictionary<Type, int> m_dimensions = new Dictionary<Type, int>();

        public void Add(Dimension dimension)
        {
            Merge(dimension, false);
        }

        public void Subtract(Dimension dimension)
        {
            Merge(dimension, true);
        }

        /// <summary>
        /// The whole array is merged under one lock so no reader sees it half applied; Merge takes
        /// the same lock again, which Monitor allows for the thread that already holds it.
        /// </summary>
        public void Add(Dimension[] dimensions)
        {
            lock (m_lockObj)
            {
                foreach (Dimension d in dimensions)
                {
                    Merge(d, false);
                }
            }
        }

        public void Subtract(Dimension[] dimensions)
        {
            lock (m_lockObj)
            {
                foreach (Dimension d in dimensions)
                {
                    Merge(d, true);
                }
            }
        }

        /// <summary>
        /// Example: with {Length:2}, subtracting a Length dimension of power 3 leaves Length at -1.
        /// A further Add of power 1 reaches 0 and removes the key. A power of 0 adds a key and
        /// removes it at once.
        /// </summary>
        private void Merge(Dimension d, bool negate)
        {
            Type baseQuantity;
            lock (m_lockObj)
            {
                baseQuantity = d.BaseQuantity;
                if (!m_dimensions.ContainsKey(baseQuantity))
                    m_dimensions.Add(baseQuantity, 0);
                if (negate)
                    m_dimensions[baseQuantity] -= d.Power;
                else
                    m_dimensions[baseQuantity] += d.Power;
                if (m_dimensions[baseQuantity] == 0)
                    m_dimensions.Remove(baseQuantity);
            }
        }

        public int Count
        {
            get
            {
                int count;
                lock (m_lockObj)
                {
                    count = m_dimensions.Count;
                }
                return count;
            }
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// Returns a new array copied under the lock, so callers can enumerate it while other
        /// threads change the set. Its order follows dictionary enumeration.
        /// </summary>
        public Dimension[] GetDimensions()
        {
            List<Dimension> dims = new List<Dimension>();
            Dimension dim;
            lock (m_lockObj)
            {
                foreach (KeyValuePair<Type, int> p in m_dimensions)
                {
                    dim = new Dimension(p.Key, p.Value);
                    dims.Add(dim);
                }
            }
            return dims.ToArray();
        }

        public override bool Equals(object obj)
        {
            bool equal = false;
            // Requires the exact type, so null or any other type gives false.
            if (obj != null && obj.GetType() == typeof(DimensionSet))
            {
                DimensionSet rhs = obj as DimensionSet;
                equal = SetsAreEqual(this, rhs);
            }
            return equal;
        }

        public override int GetHashCode()
        {
            // XOR doesn't depend on order, so equal contents hash the same whatever order they
            // were added in; an empty set hashes to the type's hash alone.
            int hash = GetType().GetHashCode();
            lock (m_lockObj)
            {
                foreach (KeyValuePair<Type, int> p in m_dimensions)
                {
                    hash ^= p.GetHashCode();
                }
            }
            return hash;
        }

        private static bool SetsAreEqual(DimensionSet set1, DimensionSet set2)
        {
            bool equal;
            Dictionary<Type, int> other;
            // set2 is copied first and its lock released before set1's lock is taken, so two
            // threads comparing a with b and b with a never each hold one lock while waiting for
            // the other.
            lock (set2.m_lockObj)
            {
                other = new Dictionary<Type, int>(set2.m_dimensions);
            }
            lock (set1.m_lockObj)
            {
                equal = set1.m_dimensions.Count == other.Count;
                if (equal)
                {
                    foreach (KeyValuePair<Type, int> p in set1.m_dimensions)
                    {
                        if (!other.ContainsKey(p.Key))
                        {
                            equal = false;
                            break;
                        }
                        if (set1.m_dimensions[p.Key] != other[p.Key])
                        {
                            equal = false;
                            break;
                        }
                    }
                }
            }
            return equal;
        }

        public string GetSymbol()
        {
            string symbol;
            // On a cache miss, CreateSymbol runs while this lock is held and takes the instance
            // lock through GetDimensions.
            lock (s_symbols)
            {
                if (!s_symbols.TryGetValue(this, out symbol))
                {
                    symbol = CreateSymbol();
                    s_symbols[this] = symbol;
                }
            }
            return symbol;
        }

        private string CreateSymbol()
        {
            StringBuilder sb = new StringBuilder();
            BaseUnitAttribute attribute;
            string attributeSymbol;
            int power;
            // Writes each base symbol, or "?" if the type has no BaseUnitAttribute, then a
            // superscript when the power isn't 1. Entries are separated by spaces and the trailing
            // one is trimmed, so an empty set gives an empty string.
            foreach (Dimension d in GetOrderedDimensions())
            {
                attribute = d.BaseQuantity
                    .GetCustomAttributes<BaseUnitAttribute>(false)
                    .FirstOrDefault();
                attributeSymbol = attribute == null ? "?" : attribute.Symbol;
                sb.Append(attributeSymbol);
                power = d.Power;
                if (power != 1)
                    sb.Append(Symbols.GetNumberSuperscript(power));
                sb.Append(" ");
            }
            return sb.ToString().Trim();
        }

        private Dimension[] GetOrderedDimensions()
        {
            Dimension[] dimensions = GetDimensions();
            // Positive powers come first in ascending order, then negative ones from -1 downward.
            // For example, powers 2, -1, 1, -3 are ordered 1, 2, -1, -3.
            var query = dimensions.Where(d => d.Power > 0).OrderBy(d => d.Power)
                .Concat(dimensions.Where(d => d.Power < 0).OrderByDescending(d => d.Power));
            return query.ToArray();
        }

        public static DimensionSet operator +(DimensionSet lhs, DimensionSet rhs)
        {
            // Adds the powers: {L:1} + {L:1, T:-1} gives {L:2, T:-1}.
            DimensionSet result = new DimensionSet();
            result.Add(lhs.GetDimensions());
            result.Add(rhs.GetDimensions());
            return result;
        }

        public static DimensionSet operator -(DimensionSet lhs, DimensionSet rhs)
        {
            // Subtracts rhs powers from lhs: {L:1, T:-1} - {L:1} gives {T:-1}, because L reaches
            // zero and is removed.
            DimensionSet result = new DimensionSet();
            result.Add(lhs.GetDimensions());
            result.Subtract(rhs.GetDimensions());
            return result;
        }
    }
}

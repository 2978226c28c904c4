/*
 * Maps strings to sequential ids for writing and maps ids back to strings for reading. Register
 * hands out ids in order of first sight, Save writes the count and then each string with its id,
 * and Load reads that layout into a separate table that GetString consults. The two tables are
 * independent, so one instance can register and save while another loads and looks up.
 */
using System.Collections.Generic;
using System.IO;

namespace DALLETRA.Serialization
{
    internal sealed class StringCache
    {
        /// <summary>
        /// For example, registering "a", then "b", then "a" returns 0, 1, 0. A null string throws
        /// from the dictionary.
        /// </summary>
        public int Register(string s)
        {
            int id;
            if (!m_encodedStrings.TryGetValue(s, out id))
            {
                m_encodedStrings[s] = id = m_nextId++;
            }
            return id;
        }

        public void Save(Stream stream)
        {
            stream.Write(m_encodedStrings.Count);
            foreach (var kv in m_encodedStrings)
            {
                stream.Write(kv.Key);
                stream.Write(kv.Value);
            }
        }

        /// <summary>
        /// Each id is taken from the stream rather than from the loop index, so the pairs may
        /// arrive in any order.
        /// </summary>
        public void Load(Stream stream)
        {
            var numStrings = stream.ReadInt32();
            m_decodedStrings = new Dictionary<int, string>(numStrings);

            for (int i = 0; i < numStrings; i++)
            {
                var s = stream.ReadString();
                var id = stream.ReadInt32();
                m_decodedStrings[id] = s;
            }
        }

        /// <summary>
        /// Before Load the table is null, so this throws; an id that was never loaded throws
        /// KeyNotFoundException.
        /// </summary>
        public string GetString(int id)
        {
            return m_decodedStrings[id];
        }

        public void Clear()
        {
            m_nextId = 0;
            m_encodedStrings.Clear();
            // The decoding table stays null until Load has run.
            if (m_decodedStrings != null)
            {
                m_decodedStrings.Clear();
            }
        }

        private Dictionary<string, int> m_encodedStrings = new Dictionary<string, int>();
        private Dictionary<int, string> m_decodedStrings;
        private int m_nextId;
    }
}

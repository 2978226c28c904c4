/*
 * Holds named input values for a lookup, each wrapped in a one-item Tuple<T>, so reading one back
 * needs the same T it was added with.
 */
using System;
using System.Collections.Generic;

using DALLETRA.Common;

namespace DALLETRA.Lookup
{
    [Serializable]
    public sealed class InputParameterSet
    {
        private Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public InputParameterSet()
        {
        }

        public bool Add<T>(string name, T value) where T : IComparable<T>
        {
            ArgumentValidator.CheckForNullReference(name, "name");

            object old;
            // The first value added under a name is kept; a later Add with that name changes
            // nothing and returns false.
            bool result = m_parameters.TryGetValue(name, out old);
            if (!result)
            {
                m_parameters[name] = new Tuple<T>(value);
            }

            return !result;
        }

        public bool GetParameter<T>(string name, out T value) where T : IComparable<T>
        {
            object tuple;
            Tuple<T> tuple2 = null;
            if ((m_parameters != null) && m_parameters.TryGetValue(name, out tuple))
            {
                // The cast gives null when the tuple was made for another T, e.g. added as int but
                // read as long, so the call returns false and default(T).
                tuple2 = tuple as Tuple<T>;
            }

            value = ((tuple2 == null)) ? default(T) : tuple2.Item1;
            return tuple2 != null;
        }
    }
}

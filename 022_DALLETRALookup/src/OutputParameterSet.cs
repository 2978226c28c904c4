/*
 * Holds the named output values a lookup returns, together with the row number of the entry that
 * produced them. Each value is stored as a one-item Tuple<T> under its name, so a typed read needs
 * the exact T. GetParameters instead unwraps every tuple by reflection and hands back plain
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.Serialization;

namespace DALLETRA.Lookup
{
    [Serializable]
    public sealed class OutputParameterSet
    {
        /// <summary>
        /// Found by its name as a string; renaming GetValue or changing its binding leaves this
        /// null.
        /// </summary>
        private static readonly MethodInfo s_getValueMethod = typeof(OutputParameterSet).GetMethod("GetValue", BindingFlags.Static | BindingFlags.NonPublic);

        [StateSignature(true)]
        private Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public OutputParameterSet()
        {
        }

        public OutputParameterSet(int rowNumber)
        {
            this.RowNumber = rowNumber;
        }

        public int RowNumber { get; private set; }

        /// <summary>
        /// Lets Add work even when the field is null; the readers treat a null field as an empty
        /// set.
        /// </summary>
        private Dictionary<string, object> GetDictionary()
        {
            if (m_parameters == null)
            {
                m_parameters = new Dictionary<string, object>();
            }
            return m_parameters;
        }

        internal bool Add<T>(string name, T value)
        {
            ArgumentValidator.CheckForNullReference(name, "name");

            object old;
            var parameters = GetDictionary();
            // The first write wins: Add("x", 1) then Add("x", 2) returns true, then false, and "x"
            // stays 1.
            bool result = parameters.TryGetValue(name, out old);
            if (!result)
            {
                parameters[name] = new Tuple<T>(value);
            }

            return !result;
        }

        public bool GetParameter<T>(string name, out T value)
        {
            object tuple;
            Tuple<T> tuple2 = null;
            if ((m_parameters != null) && m_parameters.TryGetValue(name, out tuple))
            {
                // Null when the stored tuple's type argument differs from T, so the call returns
                // false and default(T).
                tuple2 = tuple as Tuple<T>;
            }

            value = (tuple2 != null) ? tuple2.Item1 : default(T);
            return tuple2 != null;
        }

        public IEnumerable<KeyValuePair<string, object>> GetParameters()
        {
            if (m_parameters == null)
            {
                yield break;
            }

            // The enumerator is disposed in finally, so it is released even when the caller stops
            // iterating early.
            var enumerator = m_parameters.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var pair = enumerator.Current;

                    object value;
                    GetTupleDetails(pair.Value, out value);
                    yield return new KeyValuePair<string, object>(pair.Key, value);
                }
            }
            finally
            {
                enumerator.Dispose();
            }
        }

        private static void GetTupleDetails(object tuple, out object value)
        {
            // Every stored value is a one-item Tuple<T>, so its first generic argument is the
            // value type that closes GetValue.
            Type valueType = tuple.GetType().GetGenericArguments()[0];
            MethodInfo mi = s_getValueMethod.MakeGenericMethod(new Type[] { valueType });
            value = mi.Invoke(null, new object[] { tuple });
        }

        private static T GetValue<T>(Tuple<T> tuple)
        {
            return tuple.Item1;
        }
    }
}

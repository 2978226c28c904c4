/*
 * Tracks input parameter names and their types for one table, keyed with a
 * CaseAgnosticStringComparer. RegisterParameter formats the name, then either records it or checks
 * it against the earlier registration, and returns the spelling callers should use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Extensions;

namespace DALLETRA.Lookup {

    [Serializable]
    sealed class ParameterRegister {

        private Dictionary<string, Type> m_registeredParameters;

        public ParameterRegister() {

            var comparer = new CaseAgnosticStringComparer();
            m_registeredParameters = new Dictionary<string, Type>(comparer);

        }

        public string RegisterParameter<T>(string parameterName) {

            if (string.IsNullOrWhiteSpace(parameterName)) {
                throw new ArgumentException("Parameter name can be neither null nor empty.");
            }
            parameterName = FormatName(parameterName);

            Type type;
            if (m_registeredParameters.TryGetValue(parameterName, out type)) {
                // Returns the key as first stored, so later spellings the comparer treats as equal
                // collapse to that first one.
                parameterName = m_registeredParameters.Keys.First(p => m_registeredParameters.Comparer.Equals(p, parameterName));
                // A repeat with the same type reuses the entry; only a different type throws.
                if (type != typeof(T)) {
                    throw new InvalidOperationException(string.Format("The name '{0}' has already been registered with a different type.", parameterName));
                }
            }
            else {
                m_registeredParameters[parameterName] = typeof(T);
            }

            return parameterName;

        }

        public static string FormatName(string name) {
            return name.ExtractAlphanumericCharacters();
        }

        public KeyValuePair<string, Type>[] RegisteredParameters {
            // A snapshot array, so later registrations do not change an array already handed out.
            get { return m_registeredParameters.ToArray(); }
        }

    }

}

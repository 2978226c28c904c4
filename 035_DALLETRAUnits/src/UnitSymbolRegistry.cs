using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DALLETRA.Extensions;
using DALLETRA.Units;

namespace DALLETRA.Units
{
    internal sealed class UnitSymbolRegistry
    {
        #region Unit symbol cache Members

        /// <summary>
        /// Matches a string that starts with a number, with an optional decimal part.
        /// </summary>
        private static readonly Regex s_numberMatcher
            = new Regex(@"^[-+]?[0-9]+(\.[0-9]+)?");

        /// <summary>
        ///     Symbol string to unit Type mappings.
        /// </summary>
        private Dictionary<string, Type> m_symbolUnitTypes
            = new Dictionary<string, Type>();

        /// <summary>
        ///     Unit Type to UnitSymbolsAttribute 
        /// </summary>
        private Dictionary<Type, UnitSymbolsAttribute> m_typeAttributes
            = new Dictionary<Type, UnitSymbolsAttribute>();

        /// <summary>
        /// Unit types that have <see cref="UnitSymbolsAttribute"/>.
        /// </summary>
        private Type[] m_candidateTypes;

        /// <summary>
        /// Flag to check if need to refresh public types from assemblies.
        /// </summary>
        private bool m_refreshTypes = true;

        #endregion

        /// <summary>
        ///     Initialize an instance of the UnitSymbolRegistry class.
        /// </summary>
        public UnitSymbolRegistry()
        {
            // The registry subscribes for the lifetime of the AppDomain, so each instance stays
            // reachable through this handler; any assembly load marks the candidate type list
            // stale.
            AppDomain.CurrentDomain.AssemblyLoad
                += CurrentDomain_AssemblyLoad;
        }

        private void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            // Only sets a flag; the rescan is deferred to the next GetCandidateTypes call. The
            // symbol and attribute caches are kept, so symbols already resolved keep their earlier
            // type.
            m_refreshTypes = true;
        }

        public UnitBase Create(string representation)
        {
            UnitBase result;

            // Split returns null when the text does not start with a number, e.g. "km 5", and
            // Create then returns null rather than throwing.
            Tuple<double, string> numberAndSymbol = Split(representation);
            if (numberAndSymbol == null)
            {
                result = null;
            }
            else
            {
                double value = numberAndSymbol.Item1;
                string symbol = numberAndSymbol.Item2;

                // A bare number such as "5" or "5   " leaves an empty symbol after trimming and
                // becomes a dimensionless unit.
                if (string.IsNullOrEmpty(symbol))
                {
                    result = new DimensionlessUnit(value);
                }
                else
                {
                    result = CreateUnit(value, symbol);
                }
            }
            return result;
        }

        private static Tuple<double, string> Split(string representation)
        {
            Tuple<double, string> result = null;

            // The pattern accepts only an invariant-style number: "5.5 km" gives 5.5 and "km",
            // while "5,5 km" splits into 5 and ",5 km", and exponent forms like "1e3" are not read
            // as one number.
            Match match = s_numberMatcher.Match(representation);
            if (match.Success)
            {
                string number = representation.Substring(0, match.Length);
                // Trimming lets "5 km" and "5km" resolve to the same symbol "km".
                string symbol = representation.Substring(match.Length).Trim();
                result = new Tuple<double, string>(
                    Convert.ToDouble(number, CultureInfo.InvariantCulture), symbol);
            }
            return result;
        }

        private UnitBase CreateUnit(double scalar, string symbol)
        {
            UnitBase result;

            Type unitType = GetUnitType(symbol);
            if (unitType == null)
            {
                // An unknown symbol yields null, not an exception.
                result = null;
            }
            else
            {
                // Needs a public parameterless constructor, which IsEligibleUnitType checks before
                // a type can become a candidate.
                result = (UnitBase) Activator.CreateInstance(unitType);
                result.Value = scalar;
            }
            return result;
        }

        public Type GetUnitType(string symbol)
        {
            Type result;

            // Only successful lookups are cached, so an unknown symbol rescans every candidate on
            // each call. Lookup is case-sensitive, as Dictionary uses the default string comparer.
            if (!m_symbolUnitTypes.TryGetValue(symbol, out result))
            {
                Type[] types = GetCandidateTypes();
                // The first candidate whose attribute matches wins, so two types sharing a symbol
                // resolve in whatever order reflection returns them.
                foreach (Type type in types)
                {
                    UnitSymbolsAttribute attrib = GetAttribute(type);
                    if (attrib != null
                        && attrib.Matches(symbol))
                    {
                        result = type;
                        break;
                    }
                }
                if (result != null)
                {
                    m_symbolUnitTypes[symbol] = result;
                }
            }
            return result;
        }

        /// <summary>
        /// Obtain an array of candidate unit types that might produce a match
        /// with the associated <see cref="UnitSymbolsAttribute"/>.
        /// </summary>
        /// <returns>The candidate types.</returns>
        /// <remarks>
        /// <para>Unit types will be returned only if the following criteria are met:</para>
        /// <list type="org">
        /// <item><description><see cref="Type.IsPublic"/> is <c>true</c>.</description></item>
        /// <item><description><see cref="Type.IsAbstract"/> is <c>false</c>.</description></item>
        /// <item><description>The Type has a public default constructor.</description></item>
        /// <item><description>have at least one associated <see cref="UnitSymbolsAttribute"/>.</description></item>
        /// </list>
        /// </remarks>
        public Type[] GetCandidateTypes()
        {
            if (m_refreshTypes)
            {
                // The full scan runs only when the flag is set: at first use and after an assembly
                // load.
                m_candidateTypes
                    = typeof (UnitBase).GetImplementingTypesWithConstraints(IsCandidateUnitType).ToArray();
                m_refreshTypes = false;
            }
            return m_candidateTypes;
        }

        private bool IsCandidateUnitType(Type type)
        {
            return GetAttribute(type) != null;
        }

        private UnitSymbolsAttribute GetAttribute(Type type)
        {
            UnitSymbolsAttribute attrib;
            // Ineligible types are never cached and return null each time, since attrib stays at
            // its default.
            if (!m_typeAttributes.TryGetValue(type, out attrib)
                && IsEligibleUnitType(type))
            {
                // Only the first UnitSymbolsAttribute is used; inherited ones count because the
                // flag passed is true.
                attrib = type.GetCustomAttributes<UnitSymbolsAttribute>(true).FirstOrDefault();
                m_typeAttributes[type] = attrib;
            }
            return attrib;
        }

        public static bool IsEligibleUnitType(Type type)
        {
            // Abstract quantity classes such as Length are excluded because they cannot be
            // instantiated by symbol.
            return type.IsPublic && !type.IsAbstract
                   && type.HasDefaultConstructor();
        }
    }
}

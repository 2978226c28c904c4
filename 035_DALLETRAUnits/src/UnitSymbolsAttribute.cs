/*
 * Lets a unit class list the symbol strings it accepts, so a parsed symbol can be tested against
 * them.
 */
using System;
using System.Linq;

namespace DALLETRA.Units
{
    /// <summary>
    /// Provides unit aliases for a class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class UnitSymbolsAttribute : Attribute
    {
        private string[] m_aliases;
        public UnitSymbolsAttribute(params string[] aliases)
        {
            m_aliases = aliases;
        }

        /// <summary>
        /// Compares each alias exactly and case-sensitively. A null alias array gives false rather
        /// than throwing.
        /// </summary>
        public bool Matches(string symbol)
        {
            return this.m_aliases != null &&
                this.m_aliases.Contains(symbol);
        }
    }
}

using System;
using DALLETRA.Units;

namespace DALLETRA.Units
{
    /// <summary>
    /// Specifies the display symbol for a linear unit's core unit.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    internal sealed class BaseUnitAttribute : System.Attribute
    {
        /// <summary>
        /// Set only through the constructor, because the setter is private.
        /// </summary>
        private string m_symbol;

        /// <summary>
        /// Initializes a new instance of the BaseUnitAttribute class.
        /// </summary>
        /// <param name="symbol">The display symbol of the core unit class.</param>
        public BaseUnitAttribute(string symbol)
        {
            // The symbol is stored as given, and a null value is kept.
            Symbol = symbol;
        }

        /// <summary>
        /// The display symbol of the core unit class.
        /// </summary>
        public string Symbol
        {
            get { return m_symbol; }
            private set { m_symbol = value; }
        }
    }
}

using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Inductances
{
    /// <summary>
    /// Represents the henry unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("H")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Henry")]
    public sealed class Henry : Inductance
    {
        /// <summary>
        /// Required as the TBaseUnit of Inductance, which must satisfy new().
        /// </summary>
        public Henry() { }

        public Henry(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from henrys.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 marks Henry as the base unit of Inductance.
            get { return 1.0; }
        }

        /// <summary>
        /// Gets the symbol for the henry unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "H"; }
        }
    }
}

using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Masses
{
    /// <summary>
    /// Represents a mass unit of pounds.
    /// </summary>
    [Serializable]
    [UnitSymbols("lb")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Pound")]
    public class Pound : Mass
    {
        /// <summary>
        /// This class is not sealed, so subclasses inherit this factor unless they override it.
        /// </summary>
        public Pound() { }

        public Pound(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from kilogrammes.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // One pound is 0.453592 kg, so 10 lb becomes 4.53592 kg.
            get { return 0.453592; }
        }

        /// <summary>
        /// Gets the symbol for the Pound unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "lb"; }
        }
    }
}

using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    /// <summary>
    /// Represents a length unit of inches.
    /// </summary>
    [Serializable]
    [UnitSymbols("in")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Inch")]
    public class Inch : Length
    {
        /// <summary>
        /// This class is not sealed, so subclasses inherit this factor.
        /// </summary>
        public Inch() { }

        public Inch(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from meters.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // One inch is 0.0254 m, so 12 in becomes 0.3048 m.
            get { return 0.0254; }
        }

        /// <summary>
        /// Gets the symbol for the inch unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "in"; }
        }
    }
}

/*
 * Defines the megahertz as a Frequency unit that UnitSymbolRegistry finds under "MHz".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Frequencies
{
    /// <summary>
    ///     Megahertz unit of frequency
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Megahertz")]
    [UnitSymbols("MHz")]
    public class Megahertz : Frequency
    {
        public Megahertz() { }
        public Megahertz(double value) : base(value) { }

        #region FrequencyUnit Members

        protected override double BaseUnitConversionFactor
        {
            // There are 1e6 base frequency units per megahertz, so 100 MHz gives 1e8, a tenth of
            // one Gigahertz.
            get { return 1e6; }
        }

        protected override string Abbreviation
        {
            get { return "MHz"; }
        }

        #endregion
    }
}

/*
 * Defines the gigahertz as a Frequency unit that UnitSymbolRegistry finds under "GHz".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Frequencies
{
    /// <summary>
    ///     Gigahertz unit of frequency
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Gigahertz")]
    [UnitSymbols("GHz")]
    public class Gigahertz : Frequency
    {
        public Gigahertz() { }
        public Gigahertz(double value) : base(value) { }

        #region FrequencyUnit Members

        protected override double BaseUnitConversionFactor
        {
            // There are 1e9 base frequency units per gigahertz, so 2.4 GHz gives 2.4e9; Megahertz
            // and Terahertz use 1e6 and 1e12 on the same scale.
            get { return 1e9; }
        }

        protected override string Abbreviation
        {
            get { return "GHz"; }
        }

        #endregion
    }
}

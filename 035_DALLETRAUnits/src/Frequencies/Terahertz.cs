/*
 * Defines the terahertz as a Frequency unit that UnitSymbolRegistry finds under "THz".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Frequencies
{
    /// <summary>
    ///     Terahertz unit of frequency
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Terahertz")]
    [UnitSymbols("THz")]
    public class Terahertz : Frequency
    {
        public Terahertz() { }
        public Terahertz(double value) : base(value) { }

        #region FrequencyUnit Members

        protected override double BaseUnitConversionFactor
        {
            // There are 1e12 base frequency units per terahertz, so 0.3 THz gives 3e11, which is
            // 300 Gigahertz.
            get { return 1e12; }
        }

        protected override string Abbreviation
        {
            get { return "THz"; }
        }

        #endregion
    }
}

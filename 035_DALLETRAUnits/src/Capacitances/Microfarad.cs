/*
 * Defines the microfarad as a Capacitance unit; both "µF" and the plain-ASCII "uF" parse to it,
 * while Abbreviation gives the micro sign.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Capacitances
{
    /// <summary>
    ///     Implements the Microfarad unit of electric capacitance.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Microfarad")]
    [UnitSymbols("µF", "uF")]
    public sealed class Microfarad : Capacitance
    {
        public Microfarad() { }
        public Microfarad(double value) : base(value) { }

        #region ElectricCapacitanceUnit Members

        protected override double BaseUnitConversionFactor
        {
            // One microfarad is a millionth of the base unit, so 470 µF gives 0.00047.
            get { return 0.000001; }
        }

        protected override string Abbreviation
        {
            get { return "µF"; }
        }

        #endregion
    }
}

/*
 * Holds the default symbol strings for the unit classes as constants. Each unit's UnitSymbols
 * attribute and its Abbreviation override read the same value from here.
 */
namespace DALLETRA.Units
{
    /// <summary>
    /// Attribute arguments must be compile-time constants, so these are const fields. Being const
    /// and internal, their values are compiled into the classes that use them within this assembly.
    /// </summary>
    internal static class DefaultUnitSymbols
    {
        /// <summary>
        /// Several symbols contain non-ASCII characters such as superscripts, the micro sign, Ω and
        /// °, so the source text encoding must be kept intact when this file is edited.
        /// </summary>
        public const string MetrePerSecondPerSecond = "m/s²";

        public const string Acre = "ac";
        public const string Hectare = "ha";
        public const string SquareCentimetre = "cm²";
        public const string SquareKilometre = "km²";
        public const string SquareMetre = "m²";
        /// <summary>
        /// The square mile symbol is two words with a space, unlike the superscript forms used for
        /// the metric areas.
        /// </summary>
        public const string SquareMile = "sq mi";
        public const string SquareMillimetre = "mm²";

        public const string Farad = "F";
        public const string Microfarad = "µF";
        public const string Millifarad = "mF";
        public const string Nanofarad = "nF";
        public const string Picofarad = "pF";

        public const string KilogrammePerCubicMetre = "kg/m³";

        /// <summary>
        /// Only the kilo and mega forms of resistance appear here; the Ohm class writes its own
        /// symbol inline.
        /// </summary>
        public const string Kilohm = "kΩ";
        public const string Megohm = "MΩ";

        public const string Coulomb = "C";

        public const string Ampere = "A";
        public const string Microampere = "µA";
        public const string Milliampere = "mA";

        public const string Kilovolt = "kV";
        public const string Millivolt = "mV";
        public const string Volt = "V";

        public const string Joule = "J";
        public const string Kilojoule = "kJ";
        /// <summary>
        /// The kilowatt-hour symbol joins its parts with a hyphen, not a space or a middle dot.
        /// </summary>
        public const string KilowattHour = "kW-h";
        public const string Megajoule = "MJ";
        public const string Newton = "N";

        public const string Gigahertz = "GHz";
        public const string Hertz = "Hz";
        public const string Kilohertz = "kHz";
        public const string Megahertz = "MHz";
        public const string Terahertz = "THz";

        /// <summary>
        /// Henry "H" and Hour "h" differ only in case, as do Megawatt "MW" and Milliwatt "mW". Any
        /// comparison of these symbols must therefore be case-sensitive to keep them apart.
        /// </summary>
        public const string Henry = "H";
        public const string Millihenry = "mH";

        public const string Centimetre = "cm";
        public const string Foot = "ft";
        public const string Inch = "in";
        public const string Kilometre = "km";
        public const string Metre = "m";
        public const string Micrometre = "µm";
        public const string Mile = "mi";
        public const string Millimetre = "mm";
        public const string Nanometre = "nm";
        public const string Yard = "yd";

        public const string Gramme = "g";
        public const string Kilogramme = "kg";
        public const string Milligramme = "mg";
        public const string Ounce = "oz";
        public const string Pound = "lb";
        public const string Tonne = "t";

        public const string Kilowatt = "kW";
        public const string Megawatt = "MW";
        public const string Milliwatt = "mW";
        public const string Watt = "W";

        public const string Pascal = "Pa";
        public const string PoundPerSquareInch = "psi";

        public const string DegreeCelsius = "°C";
        public const string DegreeFahrenheit = "°F";
        public const string Kelvin = "K";

        public const string Day = "d";
        public const string Hour = "h";
        public const string Microsecond = "µs";
        public const string Millisecond = "ms";
        public const string Minute = "min";
        public const string Nanosecond = "ns";
        public const string Second = "s";
        /// <summary>
        /// Tick is written as the whole word rather than as an abbreviation.
        /// </summary>
        public const string Tick = "tick";
        public const string Week = "wk";

        public const string KilometrePerHour = "km/h";
        public const string MetrePerSecond = "m/s";
        public const string MilePerHour = "mph";

        public const string CubicMetre = "m³";
        public const string Litre = "L";
        public const string Millilitre = "mL";
    }
}

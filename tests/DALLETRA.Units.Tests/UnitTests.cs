using System;
using System.Globalization;
using System.Threading;
using DALLETRA.Units;
using DALLETRA.Units.Areas;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.Temperatures;
using DALLETRA.Units.Times;
using DALLETRA.Units.Velocities;
using Xunit;

namespace DALLETRA.Units.Tests
{
    public class UnitTests
    {
        [Fact]
        public void ConvertsThroughTheBaseUnitByTypeAndBySymbol()
        {
            // 1 mile is 1609.344 m in the base unit, which is 1.609344 km. Values are compared to
            // 9 decimal places.
            Assert.Equal(1.609344, new Mile(1).Convert<Kilometre>().Value, 9);
            Assert.Equal(1609.344, new Mile(1).ConvertToBaseUnit().Value, 9);

            // Converting by symbol gives the typed unit, so 5 km becomes a Metre holding 5000.
            UnitBase metres = new Kilometre(5).Convert("m");

            Assert.IsType<Metre>(metres);
            Assert.Equal(5000.0, metres.Value, 9);
        }

        [Fact]
        public void TemperatureConversionAppliesTheOffsets()
        {
            // The offsets matter: 100 °C is 212 °F, and 32 °F is 0 °C, which is 273.15 K.
            Assert.Equal(212.0, new DegreeCelsius(100).Convert<DegreeFahrenheit>().Value, 9);
            Assert.Equal(273.15, new DegreeFahrenheit(32).Convert<Kelvin>().Value, 9);
        }

        [Fact]
        public void SumTakesTheUnitOfTheLeftOperand()
        {
            // 1 m is converted to the left operand's unit, 100 cm, and added to 32 to give 132 cm.
            var sum = new Centimetre(32) + new Metre(1);

            Assert.IsType<Centimetre>(sum);
            Assert.Equal(132.0, sum.Value, 9);
        }

        [Fact]
        public void ProductAndQuotientFollowTheDimensions()
        {
            // 2 m × 3 m gives 6 m². 36000 m / 3600 s gives 10 m/s. 6 m / 2 m gives a dimensionless
            // 3.
            UnitBase area = new Metre(2) * new Kilometre(0.003);
            UnitBase speed = new Kilometre(36) / new Hour(1);
            UnitBase ratio = new Metre(6) / new Centimetre(200);

            Assert.IsType<SquareMetre>(area);
            Assert.Equal(6.0, area.Value, 9);
            Assert.IsType<MetrePerSecond>(speed);
            Assert.Equal(10.0, speed.Value, 9);
            Assert.IsType<DimensionlessUnit>(ratio);
            Assert.Equal(3.0, ratio.Value, 9);
        }

        [Fact]
        public void MixedDimensionsWithoutAQuantityGiveAnUnknownUnit()
        {
            // Metre-seconds match no known quantity, so the value is kept in an unknown unit,
            // which cannot be converted to metres.
            UnitBase product = new Metre(2) * new Second(3);

            Assert.IsType<UnknownUnit>(product);
            Assert.Equal(6.0, product.Value, 9);
            Assert.Throws<ArgumentException>(() => product.Convert("m"));
        }

        [Fact]
        public void NegativeExponentIsSuperscriptedWhateverTheCulturesMinusSign()
        {
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // The sign is set to U+2212, so the superscript must not depend on the culture's
            // negative sign.
            culture.NumberFormat.NegativeSign = "\u2212";
            // The thread culture is restored in finally, so later tests on this thread keep their
            // culture.
            var previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = culture;
            try
            {
                Assert.Equal("⁻²", Symbols.GetNumberSuperscript(-2));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        [Fact]
        public void ParsesValueAndSymbol()
        {
            var registry = new UnitSymbolRegistry();

            UnitBase unit = registry.Create("5 km");

            Assert.IsType<Kilometre>(unit);
            Assert.Equal(5.0, unit.Value);
            // A unit prints as its value, a space, then its symbol.
            Assert.Equal("5 km", unit.ToString());
        }

        [Fact]
        public void MalformedOrUnknownSymbolsAreRejected()
        {
            var registry = new UnitSymbolRegistry();

            // The value must come before the symbol, and an unknown symbol gives null rather than
            // throwing.
            Assert.Null(registry.Create("km 5"));
            Assert.Null(registry.Create("5 qq"));
            // Conversion throws both for an unknown symbol and for a symbol of another dimension.
            Assert.Throws<ArgumentException>(() => new Metre(1).Convert("qq"));
            Assert.Throws<ArgumentException>(() => new Metre(1).Convert("s"));
        }
    }
}

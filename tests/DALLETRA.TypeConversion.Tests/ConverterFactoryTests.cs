using System;
using DALLETRA.TypeConversion;
using Xunit;

namespace DALLETRA.TypeConversion.Tests
{
    public struct Meters
    {
        public double Value;
        /// <summary>
        /// The factory picks up this user-defined explicit operator for double to Meters.
        /// </summary>
        public static explicit operator Meters(double value) { return new Meters { Value = value }; }
    }

    public class Base { }
    public class Derived : Base { }

    public class ConverterFactoryTests
    {
        [Fact]
        public void ConvertsStringToIntThroughTheFactory()
        {
            bool failed;
            Assert.Equal(42, ConverterFactory.Convert("42", typeof(int), out failed));
            Assert.False(failed);
            Assert.Equal(7, ConverterFactory.Convert<string, int>("7", out failed));
        }

        [Fact]
        public void UnconvertibleValueReportsFailure()
        {
            bool failed;
            // A failed conversion sets failed instead of throwing. Conversion to int gives the
            // default 0. A null target type also fails.
            Assert.Null(ConverterFactory.Convert("abc", typeof(int?), out failed) as int?);
            Assert.True(failed);
            Assert.Equal(0, ConverterFactory.Convert<string, int>("abc", out failed));
            Assert.True(failed);
            Assert.Null(ConverterFactory.Convert("1", null, out failed));
            Assert.True(failed);
        }

        [Fact]
        public void NullGivesTheDefaultWithoutFailure()
        {
            bool failed;
            // Null converts to default(int), 0, and is not counted as a failure.
            Assert.Equal(0, ConverterFactory.Convert(null, typeof(int), out failed));
            Assert.False(failed);
        }

        [Fact]
        public void ConverterKindFollowsTheTypes()
        {
            // Identical types need no conversion, and a reference upcast is implicit.
            Assert.IsType<NoConversionTypeConverter<string>>(ConverterFactory.GetConverter<string, string>());
            Assert.IsType<ImplicitTypeConverter<Derived, Base>>(ConverterFactory.GetConverter<Derived, Base>());
            Assert.IsType<ExplicitTypeConverter<double, Meters>>(ConverterFactory.GetConverter<double, Meters>());
            // No operator or relation links Base and Meters.
            Assert.False(ConverterFactory.ConverterExists(typeof(Base), typeof(Meters)));
        }

        [Fact]
        public void PairWithoutConverterStaysMissingOnceLookedUp()
        {
            // The missing pair is looked up twice. It must still be absent the second time, not a
            // cached converter.
            Assert.Null(ConverterFactory.GetConverter<Derived, Meters>());
            Assert.False(ConverterFactory.ConverterExists<Derived, Meters>());
        }

        [Fact]
        public void ExplicitOperatorIsInvoked()
        {
            bool failed;
            var meters = ConverterFactory.Convert<double, Meters>(2.5, out failed);
            Assert.False(failed);
            Assert.Equal(2.5, meters.Value);
        }

        [Fact]
        public void DateTimeAndDoubleRoundTripThroughOADate()
        {
            var date = new DateTime(2001, 2, 3, 4, 5, 6);
            bool failed;
            var value = ConverterFactory.Convert<DateTime, double>(date, out failed);
            // The double is the date's OLE Automation value, and converting it back restores the
            // same date.
            Assert.Equal(date.ToOADate(), value);
            Assert.Equal(date, ConverterFactory.Convert<double, DateTime>(value, out failed));
            Assert.True(ConverterFactory.IsCommutableConversion(typeof(DateTime), typeof(double)));
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Extensions;
using Xunit;

namespace DALLETRA.Extensions.Tests
{
    public class ExtensionMethodTests
    {
        [Fact]
        public void TerminatingNumberIsParsedFromTheEnd()
        {
            int number;
            Assert.True("Feature12".TryGetTerminatingNumber(out number));
            Assert.Equal(12, number);
            Assert.False("Feature".TryGetTerminatingNumber(out number));
            // This number exceeds the int range, so parsing fails rather than wrapping.
            Assert.False("X99999999999".TryGetTerminatingNumber(out number));
        }

        [Fact]
        public void StringRules()
        {
            Assert.True("abc12".IsAlphanumeric());
            Assert.False("a b".IsAlphanumeric());
            // With false, an empty string does not count as alphanumeric.
            Assert.False(string.Empty.IsAlphanumeric(false));
            Assert.Equal("ab", " a\tb ".ExceptWhitespace());
            Assert.False("1a".FirstCharacterIsAlpha());
            Assert.Equal("a1b", "a-1 b".ExtractAlphanumericCharacters());
            Assert.Equal("g", "/clid=g".Remove("/clid="));
            Assert.True("My.Type".Contains("my.t", StringComparison.InvariantCultureIgnoreCase));
            Assert.True(new[] { "Alpha" }.Contains("ALPHA", true));
            Assert.False(new[] { "Alpha" }.Contains("ALPHA", false));
            Assert.Matches("x".CreateWholeWordRegexSearchString(), "a x b");
            Assert.DoesNotMatch("x".CreateWholeWordRegexSearchString(), "axb");
        }

        [Fact]
        public void CompositeMessageJoinsInnerExceptions()
        {
            var ex = new InvalidOperationException("outer", new ArgumentException("inner"));
            var message = ex.GetCompositeExceptionMessage();
            Assert.Contains("outer", message);
            Assert.Contains("inner", message);
            Assert.Contains(typeof(ArgumentException).FullName, ex.GetCompositeExceptionMessage(true));
        }

        [Fact]
        public void StandardDeviationSampleAndPopulation()
        {
            var values = new double[] { 2, 4, 4, 4, 5, 5, 7, 9 };
            // The mean is 5 and the squared deviations sum to 32. Population: 32 / 8 = 4, sqrt 2.
            // Sample: 32 / 7 ≈ 4.571, sqrt ≈ 2.138.
            Assert.Equal(2.0, values.StdDev(false), 10);
            Assert.Equal(2.138, values.StdDev(v => v, true), 3);
        }

        [Fact]
        public void AdjacentRunsAreGrouped()
        {
            // The predicate compares neighbours, and a new group starts wherever it fails: 3→7 and
            // 8→10.
            var groups = new[] { 1, 2, 3, 7, 8, 10 }.GroupAdjacentBy((a, b) => b == a + 1).Select(g => g.ToArray()).ToArray();
            Assert.Equal(new[] { new[] { 1, 2, 3 }, new[] { 7, 8 }, new[] { 10 } }, groups);
        }

        [Fact]
        public void NumericHelpers()
        {
            // Factorial returns a double, and a negative input throws.
            Assert.Equal(120.0, 5.Factorial());
            Assert.Throws<ArgumentOutOfRangeException>(() => (-1).Factorial());
            // The cast to the non-generic IEnumerable picks the non-generic Count.
            Assert.Equal(3, EnumerableExtensions.Count((IEnumerable)new[] { 1, 2, 3 }.Select(i => i)));
            // The array is built with lower bounds 1 and -2, and they come back per dimension in
            // that order.
            Assert.Equal(new[] { 1, -2 }, ((Array)Array.CreateInstance(typeof(int), new[] { 2, 3 }, new[] { 1, -2 })).GetLowerBounds());
        }

        [Fact]
        public void ValueOfTypeAcceptsNullOnlyForNullableTypes()
        {
            // Null passes only for a type that can hold null: string and int?, not int.
            Assert.True(((object)null).IsValueOfType<string>());
            Assert.False(((object)null).IsValueOfType(typeof(int)));
            Assert.True(((object)5).IsValueOfType(typeof(int?)));
            Assert.False("x".IsValueOfType<int>());
        }
    }
}

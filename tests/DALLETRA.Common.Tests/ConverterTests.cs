using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using DALLETRA.Common;
using Xunit;

namespace DALLETRA.Common.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void FilePathRoundTripsThroughItsConverter()
        {
            var converter = TypeDescriptor.GetConverter(typeof(FilePath));
            var path = Assert.IsType<FilePath>(converter.ConvertFromString("/data/input.csv"));
            Assert.Equal("/data/input.csv", path.Path);
            // Backslashes are replaced because InitialDirectory can come back with Windows
            // separators.
            Assert.Equal("/data", path.InitialDirectory.Replace('\\', '/'));
            Assert.Equal("/data/input.csv", converter.ConvertToString(path));
            // A default FilePath converts to an empty string, not null.
            Assert.Equal(string.Empty, converter.ConvertToString(new FilePath()));
        }

        [Fact]
        public void CommaSeparableStringRoundTripsItems()
        {
            var converter = TypeDescriptor.GetConverter(typeof(CommaSeparableString));
            // Converting an array quotes each element, so "b,c" stays one element in ToString and
            // in Elements.
            var css = (CommaSeparableString)converter.ConvertFrom(new[] { "a", "b,c", "d" });
            Assert.Equal("\"a\",\"b,c\",\"d\"", css.ToString());
            Assert.Equal(new[] { "a", "b,c", "d" }, css.Elements);

            // The target IEnumerable<int> yields a List<int>, and int[] yields an array.
            var numbers = (List<int>)converter.ConvertTo(new CommaSeparableString("1,2,3"), typeof(IEnumerable<int>));
            Assert.Equal(new[] { 1, 2, 3 }, numbers);
            Assert.Equal(new[] { 4, 5 }, (int[])converter.ConvertTo(new CommaSeparableString("4,5"), typeof(int[])));
        }

        [Fact]
        public void CommaSeparableStringParsingRules()
        {
            // An empty value holds one null element; in "a,,b," the empty field and the trailing
            // comma each become null.
            Assert.Equal(new string[] { null }, new CommaSeparableString().Elements);
            Assert.Equal(new[] { "a", null, "b", null }, new CommaSeparableString("a,,b,").Elements);
            // The default instance equals one built from an empty string.
            Assert.Equal(new CommaSeparableString(), new CommaSeparableString(string.Empty));
            // "x" is not a number, so converting to int[] throws rather than skipping the element.
            Assert.Throws<NotSupportedException>(() =>
                TypeDescriptor.GetConverter(typeof(CommaSeparableString)).ConvertTo(new CommaSeparableString("1,x"), typeof(int[])));
        }

        [Fact]
        public void RegexConverterIsRegisteredByTheMetadataAdder()
        {
            // The Regex converter is available only after this call registers it.
            TypeAttributeMetadataAdder.AddKnownTypeAttributeMetadata();
            var converter = TypeDescriptor.GetConverter(typeof(Regex));
            var regex = Assert.IsType<Regex>(converter.ConvertFromString("a+b"));
            Assert.Matches(regex, "xaaab");
            Assert.Equal("a+b", converter.ConvertToString(regex));
        }

        [Fact]
        public void AlphanumericValidation()
        {
            ArgumentValidator.CheckForAlphanumericString("abc123", "arg");
            // A null value passes without an exception.
            ArgumentValidator.CheckForAlphanumericString(null, "arg");
            Assert.Throws<ArgumentException>(() => ArgumentValidator.CheckForAlphanumericString("a-b", "arg"));
        }

        [Fact]
        public void FixedQueueDropsTheOldest()
        {
            // With a capacity of 2, the third Enqueue drops 1, the oldest item.
            var queue = new FixedQueue<int>(2);
            queue.Enqueue(1);
            queue.Enqueue(2);
            queue.Enqueue(3);
            Assert.Equal(new[] { 2, 3 }, queue.ToArray());
        }

        [Fact]
        public void PathTruncaterDropsOuterFolders()
        {
            // "C:\aa\b\c.txt" has 13 characters; replacing aa and b with "..." gives exactly 12.
            Assert.Equal(@"C:\...\c.txt", new PathTruncater().Truncate(@"C:\aa\b\c.txt", 12));
        }
    }
}

using System;
using System.Collections.Generic;
using DALLETRA.ImageSourceMetadata;
using Xunit;

namespace DALLETRA.ImageSourceMetadata.Tests
{
    public class ImageSourceRequirementsTests
    {
        [Fact]
        public void EqualRequirementsFindTheSameCacheEntry()
        {
            // The dictionary finds entries through the requirements' Equals and GetHashCode.
            var cache = new Dictionary<ImageSourceRequirements, string>();
            cache[new ImageSourceRequirements(typeof(string), 32, ImageDimension.Both)] = "icon";

            // Both and TwoDimensional count as the same dimension, while Horizontal, another size
            // or another type do not.
            Assert.Equal("icon", cache[new ImageSourceRequirements(typeof(string), 32, ImageDimension.TwoDimensional)]);
            Assert.False(cache.ContainsKey(new ImageSourceRequirements(typeof(string), 32, ImageDimension.Horizontal)));
            Assert.False(cache.ContainsKey(new ImageSourceRequirements(typeof(string), 16, ImageDimension.Both)));
            Assert.False(cache.ContainsKey(new ImageSourceRequirements(typeof(int), 32, ImageDimension.Both)));
        }

        [Fact]
        public void InvalidRequirementsAreRejected()
        {
            // ThrowsAny also admits derived exceptions such as ArgumentNullException for a null
            // type and ArgumentOutOfRangeException for a size of 0.
            Assert.ThrowsAny<ArgumentException>(() => new ImageSourceRequirements(null, 32, ImageDimension.Width));
            Assert.ThrowsAny<ArgumentException>(() => new ImageSourceRequirements(typeof(string), 0, ImageDimension.Width));
        }
    }
}

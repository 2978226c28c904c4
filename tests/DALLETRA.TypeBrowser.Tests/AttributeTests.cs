using System;
using DALLETRA.TypeBrowser;
using Xunit;

namespace DALLETRA.TypeBrowser.Tests
{
    public class OnlyValueTypesAttribute : ProgrammaticGenericParameterConstraintsAttribute
    {
        public OnlyValueTypesAttribute(params string[] names) : base(names) { }

        /// <summary>
        /// The constraint accepts only value types, and only for the parameter names given to the
        /// base.
        /// </summary>
        protected override bool IsEligibleInternal(Type candidate, string genericParameterName)
        {
            return candidate.IsValueType;
        }
    }

    public class AttributeTests
    {
        [Fact]
        public void ConstraintAppliesOnlyToNamedParameters()
        {
            var attribute = new OnlyValueTypesAttribute("TKey");
            Assert.True(attribute.IsEligible(typeof(int), "TKey"));
            Assert.False(attribute.IsEligible(typeof(string), "TKey"));
            // A parameter left unnamed is unconstrained.
            Assert.True(attribute.IsEligible(typeof(string), "TValue"));
            // With no names given, no parameter is constrained.
            Assert.True(new OnlyValueTypesAttribute().IsEligible(typeof(string), "TKey"));
        }

        [Fact]
        public void CategoryWithoutResourceFallsBackToItsKey()
        {
            // When no resource supplies text for the key, the key itself is the category.
            Assert.Equal("Maths", new CategorisedTypeAttribute(typeof(AttributeTests), "Maths").Category);
        }
    }
}

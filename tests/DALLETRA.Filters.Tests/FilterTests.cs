using System;
using DALLETRA.Filters;
using DALLETRA.Filters.Extensions;
using Xunit;

namespace DALLETRA.Filters.Tests
{
    public class FilterTests
    {
        [Fact]
        public void GreaterThanPassesOnlyValuesStrictlyAboveItsOperand()
        {
            IFilter<int> filter = new GreaterThan<int>(5);

            Assert.True(filter.Passed(6));
            // The comparison is strict, so a value equal to the operand fails.
            Assert.False(filter.Passed(5));
            Assert.False(filter.Passed(4));
        }

        [Fact]
        public void FilterAndTypeTakesTheDataTypeFromTheFilterAndRejectsOtherObjects()
        {
            // The data type is taken from the filter's generic argument.
            var pair = new FilterAndType(new GreaterThan<double>(1.5));

            Assert.Equal(typeof(double), pair.DataType);
            // A non-filter object is rejected at construction.
            Assert.Throws<InvalidOperationException>(() => new FilterAndType((object)"not a filter"));
        }

        [Fact]
        public void OpenFilterTypeReportsItsGenericParameterAsDataType()
        {
            Type dataType;
            Assert.True(typeof(GreaterThan<>).IsFilter(out dataType));
            // For an open filter type, the data type is the generic parameter itself.
            Assert.True(dataType.IsGenericParameter);
            Assert.False(typeof(string).IsFilter());
        }

        [Fact]
        public void ComparableConstraintAdmitsOnlyOrderableTypes()
        {
            var constraint = (ComparableFilterTypeGenericParameterConstraintsAttribute)Attribute.GetCustomAttribute(
                typeof(GreaterThan<>), typeof(ComparableFilterTypeGenericParameterConstraintsAttribute));

            // "T" names the parameter to check. int is orderable and object is not.
            Assert.True(constraint.IsEligible(typeof(int), "T"));
            Assert.False(constraint.IsEligible(typeof(object), "T"));
        }
    }
}

using Xunit;

namespace DALLETRA.Filters.Tests
{
    public class FilterGroupTests
    {
        /// <summary>
        /// A group of "greater than 5" and "greater than 10" is given values that pass none, one
        /// and both of its members.
        /// </summary>
        [Theory]
        [InlineData(typeof(AndOperator<int>), false, false, true)]
        [InlineData(typeof(OrOperator<int>), false, true, true)]
        [InlineData(typeof(NandOperator<int>), true, true, false)]
        [InlineData(typeof(NorOperator<int>), true, false, false)]
        [InlineData(typeof(XorOperator<int>), false, true, false)]
        public void GroupCombinesItsMembersAsItsOperatorSays(System.Type groupType, bool none, bool one, bool both)
        {
            var group = (IFilterGroup<int>)System.Activator.CreateInstance(groupType);
            group.Add(new GreaterThan<int>(5));
            group.Add(new GreaterThan<int>(10));

            Assert.Equal(new[] { none, one, both }, new[] { group.Passed(3), group.Passed(7), group.Passed(12) });
        }
    }
}

using DALLETRA.Lookup;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    // The lookup table editor's test rows and default values, which load without WPF.
    public class LookupTableTestTests
    {
        /// <summary>
        /// A test row whose input type changes keeps its value converted to the new type, and the
        /// table's test then runs on it and finds the matching row.
        /// </summary>
        [Fact]
        public void TestRowConvertsItsValueOnATypeChangeAndFindsTheRow()
        {
            var table = new LookupTable<string>("Flags", "Label", "none");
            table.Add("Flag", new EqualOperator<bool>(true), "on");
            table.AssignRowNumbers();

            var test = new LookupTableTestViewModel();
            test.AddInput("Flag", typeof(int), 0);
            test.AddOutput("Label", 0);
            test.TestItems[0].InputValue = "1";
            test.ChangeInputType("Flag", typeof(bool));

            Assert.Equal("True", test.TestItems[0].InputValue);
            Assert.Equal(table.GetNestedLookups()[0].RowNumber, test.Test(table));
            Assert.Equal("on", test.TestItems[0].OutputValue);
            Assert.False(test.OutputsUnknown);
        }

        /// <summary>
        /// An empty default value survives a change of its output's type.
        /// </summary>
        [Fact]
        public void EmptyDefaultValueTakesANewType()
        {
            var value = new StringRepresentationViewModel(typeof(string), null);

            value.Type = typeof(int?);

            Assert.Equal(typeof(int?), value.Type);
            Assert.Null(value.Value);
        }
    }
}

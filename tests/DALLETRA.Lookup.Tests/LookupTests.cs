using System;
using System.IO;
using DALLETRA.Lookup;
using DALLETRA.Lookup.Metadata;
using DALLETRA.Lookup.ResourceProviders;
using DALLETRA.Serialization;
using Xunit;

namespace DALLETRA.Lookup.Tests
{
    public class LookupTests
    {
        /// <summary>
        /// Band is added only when one is given, so single-input tables get only Score.
        /// </summary>
        private static InputParameterSet Inputs(int score, string band = null)
        {
            var ips = new InputParameterSet();
            ips.Add("Score", score);
            if (band != null)
                ips.Add("Band", band);
            return ips;
        }

        private static T Output<T>(OutputParameterSet ops, string name)
        {
            T value;
            // On failure the assertion message names the parameter that is missing.
            Assert.True(ops.GetParameter(name, out value), name);
            return value;
        }

        [Fact]
        public void FindReturnsTheFirstMatchingRowOrTheTableDefaults()
        {
            // "none" is the table default, returned when no row matches.
            var table = new LookupTable<string>("Grades", "Grade", "none");
            table.Add("Score", new GreaterThanOrEqualOperator<int>(90), "A");
            table.Add("Score", new RangeOperator<int>(new GreaterThanOrEqualOperator<int>(50), new LessThanOperator<int>(90)), "B");
            // Row numbers must be assigned before Find can report them. They count from 1, and 0
            // means no row matched.
            table.AssignRowNumbers();

            Assert.Equal("A", Output<string>(table.Find(Inputs(95)), "Grade"));
            // 89 is just below row 1's bound of 90, so it falls into row 2's range of 50 ≤ score <
            // 90.
            OutputParameterSet b = table.Find(Inputs(90 - 1));
            Assert.Equal("B", Output<string>(b, "Grade"));
            Assert.Equal(2, b.RowNumber);
            OutputParameterSet none = table.Find(Inputs(10));
            Assert.Equal("none", Output<string>(none, "Grade"));
            Assert.Equal(0, none.RowNumber);
        }

        private static LookupTable<string, int, double> CreateThreeOutputTable()
        {
            // The defaults "other", 0 and 0.0 are used when no row matches.
            var table = new LookupTable<string, int, double>("Prices", "Label", "Level", "Rate", "other", 0, 0.0);
            // An Add with only a condition returns a nested group; the Band rows under it count
            // only when Score > 50.
            var high = table.Add("Score", new GreaterThanOperator<int>(50));
            high.Add("Band", new EqualOperator<string>("gold"), "gold", 3, 0.5);
            high.Add("Band", new NotEqualOperator<string>("gold"), "high", 2, 0.25);
            return table;
        }

        private static void AssertThreeOutputTable(ILookupTable table)
        {
            OutputParameterSet gold = table.Find(Inputs(60, "gold"));
            Assert.Equal("gold", Output<string>(gold, "Label"));
            Assert.Equal(3, Output<int>(gold, "Level"));
            Assert.Equal(0.5, Output<double>(gold, "Rate"));
            Assert.Equal("high", Output<string>(table.Find(Inputs(60, "silver")), "Label"));
            // 40 fails the outer Score condition, so the gold band is never tested and the
            // defaults come back.
            Assert.Equal("other", Output<string>(table.Find(Inputs(40, "gold")), "Label"));
        }

        [Fact]
        public void ThreeOutputTableSavedAsJsonLoadsFromAFile()
        {
            var table = CreateThreeOutputTable();
            AssertThreeOutputTable(table);

            // The round trip goes table, then metadata, then JSON text, then file.
            string json = new LookupTableMetadataJsonConverter().Convert(LookupTableMetadata.CreateMetadata(table));
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            FileSaver.SaveString(json, path);
            try
            {
                var provider = new FileBasedLookupProvider();
                provider.FilePath.Path = path;
                var result = provider.GetResource();

                Assert.False(result.Failed, result.FailureReason);
                AssertThreeOutputTable(result.Resource);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TableLoadsFromAnAssemblyResource()
        {
            // Prices.json is embedded in the test assembly and must hold the same table that
            // CreateThreeOutputTable builds.
            var provider = new AssemblyBasedLookupProvider { ResourceName = "Prices.json" };
            provider.FilePath.Path = typeof(LookupTests).Assembly.Location;

            var result = provider.GetResource();

            Assert.False(result.Failed, result.FailureReason);
            AssertThreeOutputTable(result.Resource);
        }

        [Fact]
        public void MissingResourceAndUnreadableJsonFail()
        {
            var provider = new AssemblyBasedLookupProvider { ResourceName = "Missing.json" };
            provider.FilePath.Path = typeof(LookupTests).Assembly.Location;

            Assert.True(provider.GetResource().Failed);
            // Create gives null for unreadable JSON instead of throwing.
            Assert.Null(LookupTableMetadataJsonConverter.Create("{ not json"));
        }

        /// <summary>
        /// An output type that belongs to the test assembly, not to the framework.
        /// </summary>
        public enum Grade { None, High }

        [Fact]
        public void ATableWithAUserOutputTypeLoadsBackFromJson()
        {
            var table = new LookupTable<Grade>("Grades", "Grade", Grade.None);
            table.Add("Score", new GreaterThanOperator<int>(50), Grade.High);

            string json = new LookupTableMetadataJsonConverter().Convert(LookupTableMetadata.CreateMetadata(table));
            ILookupTable loaded = LookupTableMetadataJsonConverter.Create(json);

            Assert.Equal(Grade.High, Output<Grade>(loaded.Find(Inputs(60)), "Grade"));
            Assert.Equal(Grade.None, Output<Grade>(loaded.Find(Inputs(40)), "Grade"));
        }

        [Fact]
        public void AParameterNameKeepsOneType()
        {
            var table = new LookupTable<string>("T", "Out");
            table.Add("Score", new EqualOperator<int>(1), "x");

            // "score" is matched to the existing "Score", which already carries int, so a string
            // operator for it is refused.
            Assert.Throws<InvalidOperationException>(() => table.Add("score", new EqualOperator<string>("1"), "y"));
        }
    }
}

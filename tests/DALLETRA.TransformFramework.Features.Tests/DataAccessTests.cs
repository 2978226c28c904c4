using System;
using System.IO;
using System.Runtime.Serialization;
using DALLETRA.Lookup;
using DALLETRA.Lookup.Metadata;
using DALLETRA.Lookup.ResourceProviders;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Server;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class DataAccessTests
    {
        [Fact]
        public void Lookup_FindsTheRowOfAGradeTable()
        {
            // The third argument is the value returned when no row matches; a score of 10 gets
            // "none".
            var table = new LookupTable<string>("Grades", "Grade", "none");
            table.Add("Score", new GreaterThanOrEqualOperator<int>(90), "A");
            // B covers 50 up to but not including 90, so it never overlaps A's 90 and above.
            table.Add("Score", new RangeOperator<int>(new GreaterThanOrEqualOperator<int>(50), new LessThanOperator<int>(90)), "B");
            table.AssignRowNumbers();
            // A fresh name on every run keeps parallel tests off each other's file; finally
            // deletes it.
            string path = Path.Combine(Path.GetTempPath(), "dalletra-017-" + Guid.NewGuid().ToString("N") + ".json");
            FileSaver.SaveString(new LookupTableMetadataJsonConverter().Convert(LookupTableMetadata.CreateMetadata(table)), path);

            try
            {
                var provider = new FileBasedLookupProvider();
                provider.FilePath.Path = path;
                var project = new DataProject<int, string>("P");
                var lookup = new DataAccess.Lookup("Lookup") { Provider = provider };
                project.Add(lookup);
                FromEntry(project, lookup, "Score");
                // Score is wired before Find, so each entered value is in place when Find triggers
                // the lookup.
                FromEntry(project, lookup, "Find");
                ToExit(lookup, "Grade", project);

                // 95 ≥ 90 gives A, 60 lies in [50, 90) and gives B, and 10 matches neither row so
                // it gets the default.
                Assert.Equal(new[] { "A", "B", "none" }, Run(project, 95, 60, 10));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Lookup_UsesTheNewTableAfterTheProviderChanges()
        {
            string first = SaveGradeTable("A"), second = SaveGradeTable("Top");
            try
            {
                var project = new DataProject<int, string>("P");
                var lookup = new DataAccess.Lookup("Lookup") { SaveTable = true, Provider = Provider(first) };
                project.Add(lookup);
                // Saving the project loads the first table to store it with the project.
                SerializationUtil.SerializeToBytes<IProject>(project, new StreamingContext(StreamingContextStates.File));
                lookup.Provider = Provider(second);
                FromEntry(project, lookup, "Score");
                FromEntry(project, lookup, "Find");
                ToExit(lookup, "Grade", project);

                // "Top" is in the second file only. Getting it shows that the table stored by the
                // save is not used once Provider is replaced.
                Assert.Equal(new[] { "Top" }, Run(project, 95));
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }

        /// <summary>
        /// Writes a one-row table (score ≥ 90 gives topGrade) as JSON to a new temp file and
        /// returns its path. The caller deletes the file.
        /// </summary>
        private static string SaveGradeTable(string topGrade)
        {
            var table = new LookupTable<string>("Grades", "Grade", "none");
            table.Add("Score", new GreaterThanOrEqualOperator<int>(90), topGrade);
            table.AssignRowNumbers();
            string path = Path.Combine(Path.GetTempPath(), "dalletra-017-" + Guid.NewGuid().ToString("N") + ".json");
            FileSaver.SaveString(new LookupTableMetadataJsonConverter().Convert(LookupTableMetadata.CreateMetadata(table)), path);
            return path;
        }

        private static FileBasedLookupProvider Provider(string path)
        {
            var provider = new FileBasedLookupProvider();
            provider.FilePath.Path = path;
            return provider;
        }
    }
}

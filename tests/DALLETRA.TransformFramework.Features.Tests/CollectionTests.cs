using System.Collections.Generic;
using System.Linq;
using DALLETRA.TransformFramework.Features.Collections;
using DALLETRA.TransformFramework.Features.Projects;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void SortDescending_ThenCount_SendsCountAndSortedList()
        {
            var project = new DataProject<int[], object>("P");
            var sort = new EnumerableSort<int>("Sort") { SortAscending = false };
            var count = new EnumerableCount("Count");
            project.Add(sort);
            project.Add(count);
            FromEntry(project, sort, "In");
            Join(sort, "Out", count, "In");
            ToExit(sort, "Out", project);
            ToExit(count, "Count", project);

            List<object> outputs = Run(project, new[] { 3, 1, 2 });

            // The count is expected ahead of the sorted list; the sort's Out is joined to Count
            // before it is wired to the exit.
            Assert.Equal(3, outputs[0]);
            // The input 3, 1, 2 sorted with SortAscending false gives 3, 2, 1.
            Assert.Equal(new[] { 3, 2, 1 }, ((IEnumerable<int>)outputs[1]).ToArray());
        }
    }
}

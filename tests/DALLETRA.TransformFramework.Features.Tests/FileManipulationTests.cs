using System;
using System.IO;
using System.Linq;
using DALLETRA.TransformFramework.Features.Collections;
using DALLETRA.TransformFramework.Features.FileManipulation;
using DALLETRA.TransformFramework.Features.Projects;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class FileManipulationTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, and Dispose removes it recursively.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "dalletra-017-" + Guid.NewGuid().ToString("N"));

        public FileManipulationTests()
        {
            Directory.CreateDirectory(m_dir);
            // a.txt is the only file at the start of each test, so the listing must hold exactly
            // a.txt and b.txt.
            File.WriteAllText(Path.Combine(m_dir, "a.txt"), "a");
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void CopyThenList_AndMove_InATempFolder()
        {
            // a.txt is copied to the entry path and the folder listed once the copy is made.
            var project = new DataProject<string, string[]>("P");
            var copier = new FileCopier("Copy") { SourceFileName = Path.Combine(m_dir, "a.txt") };
            var listing = new DirectoryListing("List") { Path = m_dir };
            project.Add(copier);
            project.Add(listing);
            FromEntry(project, copier, "CopyTo");
            // Copied triggers GetFiles, so the folder is listed only after b.txt exists.
            Join(copier, "Copied", listing, "GetFiles");
            ToExit(listing, "Files", project);

            string[] files = Assert.Single(Run(project, Path.Combine(m_dir, "b.txt")));
            // The names are sorted so the check does not depend on the listing's order.
            Assert.Equal(new[] { "a.txt", "b.txt" }, files.Select(Path.GetFileName).OrderBy(f => f).ToArray());

            // The entry holds { source, target }: the first goes to the mover's source, the last
            // is where it moves the file.
            var move = new DataProject<string[], string>("M");
            var first = new FirstOf<string>("First");
            var last = new LastOf<string>("Last");
            var mover = new FileMover("Move");
            move.Add(first);
            move.Add(last);
            move.Add(mover);
            FromEntry(move, first, "In");
            FromEntry(move, last, "In");
            Join(first, "Out", mover, "Source");
            Join(last, "Out", mover, "MoveTo");
            ToExit(mover, "Moved", move);
            // b.txt exists only because the first project copied it, so the move depends on that
            // earlier run.
            string source = Path.Combine(m_dir, "b.txt"), target = Path.Combine(m_dir, "c.txt");

            // Moved sends the target path.
            Assert.Equal(new[] { target }, Run(move, new[] { source, target }));
            Assert.True(File.Exists(target) && !File.Exists(source));
        }
    }
}

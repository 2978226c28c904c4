using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DALLETRA.TransformFramework.Features.Projects;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class ProgramLauncherTests
    {
        [Fact]
        public void ProgramLauncher_StartsTheProgramWithItsArguments()
        {
            string file = Path.Combine(Path.GetTempPath(), "dalletra-017-" + Guid.NewGuid().ToString("N"));
            var project = new DataProject<string, Guid>("P");
            var launcher = new ProgramLauncher("Launch") { FileName = "touch" };
            project.Add(launcher);
            FromEntry(project, launcher, "Arguments");
            FromEntry(project, launcher, "Launch");
            ToExit(launcher, "ProcessId", project);

            try
            {
                Assert.NotEqual(Guid.Empty, Assert.Single(Run(project, file)));
                var watch = Stopwatch.StartNew();
                while (!File.Exists(file) && watch.ElapsedMilliseconds < 5000)
                    Thread.Sleep(20);
                Assert.True(File.Exists(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

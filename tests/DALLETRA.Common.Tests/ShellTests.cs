using System;
using DALLETRA.Common;
using Xunit;

namespace DALLETRA.Common.Tests
{
    public class ShellTests
    {
        [Fact]
        public void OutputComesBackWhenTheCommandWritesMuchErrorText()
        {
            // The command writes 300000 bytes to standard error before "done" reaches standard
            // output, and the result must arrive within ten seconds.
            string output = new UnixShell().FetchOutput("head -c 300000 /dev/zero | tr '\\0' x >&2; echo done", TimeSpan.FromSeconds(10));

            Assert.NotNull(output);
            Assert.Contains("done", output);
        }
    }
}

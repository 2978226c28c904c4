using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DALLETRA.LoggingApplicationBlockHelper;
using Xunit;

namespace DALLETRA.LoggingApplicationBlockHelper.Tests
{
    public class LabHelperTests
    {
        [Fact]
        public void Write_EntryReachesALogFileThatGetLogFilesLists()
        {
            // The Guid makes the message unique, so Single finds only this entry across every log
            // file.
            string message = "Host opened " + Guid.NewGuid();

            LabHelper.Write(message, "Host", priority: 1, eventType: TraceEventType.Critical, eventId: 2);

            DirectoryListing[] listings = LabHelper.GetLogFiles();
            string[] lines = listings
                .SelectMany(l => l.FilePaths)
                .SelectMany(ReadShared)
                .Where(line => line.Contains(message))
                .ToArray();

            string line = Assert.Single(lines);
            Assert.Contains("Critical: 2 :", line);
            Assert.Contains("[Host] (priority 1)", line);
            // Every file a listing returns lies in that listing's own directory.
            Assert.All(listings, l => Assert.All(l.FilePaths, f => Assert.Equal(l.DirectoryPath, Path.GetDirectoryName(f))));
        }

        private static string[] ReadShared(string path)
        {
            // FileShare.ReadWrite lets the file be read while the logger still holds it open for
            // writing.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                // Splitting on '\n' leaves any '\r' at line ends; the Contains checks are not
                // affected.
                return reader.ReadToEnd().Split('\n');
            }
        }
    }
}

using System;
using System.IO;
using DALLETRA.Lookup.ResourceProviders;
using DALLETRA.Serialization;
using Xunit;

namespace DALLETRA.Lookup.Tests
{
    public class LookupProviderMessageTests
    {
        [Fact]
        public void AFileThatIsNoTableNamesWhatCouldNotBeConverted()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            // Text that is not valid JSON.
            FileSaver.SaveString("{ not json", path);
            try
            {
                var provider = new FileBasedLookupProvider();
                provider.FilePath.Path = path;

                // The failure reason quotes the content it could not convert, in single quotes.
                Assert.Contains("'{ not json'", provider.GetResource().FailureReason);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}

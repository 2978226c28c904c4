using System.Text;
using DALLETRA.Disassembler;
using Xunit;

namespace DALLETRA.Disassembler.Tests
{
    public class TypeEncoderAssembliesTests
    {
        [Fact]
        public void Encode_TypesOfTwoAssemblies_GivesTheSourceOfEach()
        {
            byte[] bytes = new TypeEncoder().Encode(new[] { typeof(SampleRectangle), typeof(TypeEncoder) }, Encoding.UTF8);

            string source = Encoding.UTF8.GetString(bytes);
            Assert.Contains("public class SampleRectangle", source);
            // A pattern, since a type of the wrong module may be this test, whose text holds it.
            Assert.Matches(@"public sealed class TypeEncoder\s", source);
        }
    }
}

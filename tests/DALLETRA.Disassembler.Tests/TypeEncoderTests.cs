using System;
using System.Text;
using DALLETRA.Disassembler;
using Xunit;

namespace DALLETRA.Disassembler.Tests
{
    /// <summary>
    /// These sample types exist only to be encoded. The method body is checked in the output.
    /// </summary>
    public class SampleRectangle
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public double ComputeArea()
        {
            return Width * Height;
        }
    }

    public enum SampleColour
    {
        Crimson,
        Teal
    }

    public class TypeEncoderTests
    {
        [Fact]
        public void Encode_TypesOfBuiltAssembly_GivesTheirCSharpSourceInTheRequestedEncoding()
        {
            byte[] bytes = new TypeEncoder().Encode(new[] { typeof(SampleRectangle), typeof(SampleColour) }, Encoding.Unicode);

            // The bytes are decoded with the same encoding that was passed to Encode.
            string source = Encoding.Unicode.GetString(bytes);
            Assert.Contains("namespace DALLETRA.Disassembler.Tests", source);
            Assert.Contains("public class SampleRectangle", source);
            Assert.Contains("public double ComputeArea()", source);
            Assert.Contains("return Width * Height;", source);
            Assert.Contains("public enum SampleColour", source);
            Assert.Contains("Teal", source);
        }

        [Fact]
        public void Encode_EmptyArray_GivesEmptyOutput()
        {
            // No types gives zero bytes: no preamble and no namespace wrapper.
            Assert.Empty(new TypeEncoder().Encode(new Type[0], Encoding.UTF8));
        }
    }
}

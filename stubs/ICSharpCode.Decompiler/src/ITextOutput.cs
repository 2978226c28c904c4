// Stand-in for ICSharpCode.Decompiler 2.x ITextOutput and PlainTextOutput: the text sink the
// generated code is written to.
using System.IO;

namespace ICSharpCode.Decompiler
{
    public interface ITextOutput
    {
        void Write(string text);
    }

    public sealed class PlainTextOutput : ITextOutput
    {
        private readonly TextWriter m_writer;

        public PlainTextOutput(TextWriter writer)
        {
            m_writer = writer;
        }

        public void Write(string text)
        {
            m_writer.Write(text);
        }
    }
}

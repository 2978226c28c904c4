/*
 * Field for null values: it writes nothing after its code, and Read returns null without taking
 * any bytes from the stream.
 */
using System.IO;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    internal sealed class NullField : Field
    {
        protected override void WriteInternal<T>(T value, Stream stream, StreamingContext context, MetadataCache cache)
        {
        }
        public override FieldCode Code
        {
            get { return FieldCode.Null; }
        }

        public override object Read(Stream stream, StreamingContext context, MetadataCache cache)
        {
            return null;
        }
    }
}

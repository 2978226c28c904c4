using System.IO;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// A string, written as its id in the stream's string table, so each distinct string is
    /// stored once however often it occurs.
    /// </summary>
    internal sealed class StringField : Field
    {
        public override FieldCode Code
        {
            get { return FieldCode.String; }
        }

        protected override void WriteInternal<T>(T value, Stream stream, StreamingContext context, MetadataCache cache)
        {
            stream.Write(cache.Register((string)(object)value));
        }

        public override object Read(Stream stream, StreamingContext context, MetadataCache cache)
        {
            return cache.GetString(stream.ReadInt32());
        }
    }
}

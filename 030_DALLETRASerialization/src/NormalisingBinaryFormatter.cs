using System;
using System.IO;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// A formatter writing object graphs in a runtime-neutral binary form: the pointer size, a table
    /// of the strings, a table of the types (named without regard to assembly versions on reading),
    /// then the objects as fields. Field names are normalised, so base-class fields read the same
    /// whichever runtime wrote them. [OptionalField], serialization callbacks, ISerializable,
    /// surrogates and IObjectReference are honoured as by the BinaryFormatter.
    /// </summary>
    [Serializable]
    public sealed class NormalisingBinaryFormatter : IFormatter
    {
        public NormalisingBinaryFormatter()
        {
            Context = new StreamingContext(StreamingContextStates.All);
        }

        public SerializationBinder Binder { get; set; }

        public StreamingContext Context { get; set; }

        public ISurrogateSelector SurrogateSelector { get; set; }

        public void Serialize(Stream serializationStream, object graph)
        {
            var cache = new MetadataCache(Context, SurrogateSelector, Binder);

            using (var objects = new MemoryStream())
            {
                cache.Encode(graph, objects);
                cache.Save(serializationStream);
                objects.WriteTo(serializationStream);
            }
        }

        public object Deserialize(Stream serializationStream)
        {
            var cache = new MetadataCache(Context, SurrogateSelector, Binder);
            cache.Load(serializationStream);

            var graph = cache.Decode(serializationStream);
            cache.RaiseDeserializationEvents();

            return graph;
        }
    }
}

using System;
using System.IO;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Serializes objects to and from byte arrays and clones object graphs.
    /// Formatters made here are normalising binary formatters with the cross-platform surrogates.
    /// </summary>
    public static class SerializationUtil
    {
        public static byte[] SerializeToBytes<T>(T graph, StreamingContext context)
        {
            return SerializeToBytes(graph, CreateFormatter(context));
        }

        public static byte[] SerializeToBytes<T>(this T graph, IGenericFormatter formatter)
        {
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, graph);
                return stream.ToArray();
            }
        }

        public static T DeserializeFromBytes<T>(byte[] data, StreamingContext context)
        {
            return DeserializeFromBytes<T>(data, CreateFormatter(context));
        }

        public static T DeserializeFromBytes<T>(this byte[] data, IGenericFormatter formatter)
        {
            using (var stream = new MemoryStream(data))
            {
                return formatter.Deserialize<T>(stream);
            }
        }

        /// <summary>
        /// Returns a deep copy of the graph made by serializing it and reading it back.
        /// </summary>
        public static T Clone<T>(T graph)
        {
            var context = new StreamingContext(StreamingContextStates.Clone);
            return DeserializeFromBytes<T>(SerializeToBytes(graph, context), context);
        }

        /// <summary>
        /// Returns a deep copy of the graph, or the default value with <paramref name="failed"/> set
        /// when the graph cannot be copied.
        /// </summary>
        public static T Clone<T>(T graph, out bool failed)
        {
            try
            {
                failed = false;
                return Clone(graph);
            }
            catch
            {
                failed = true;
                return default(T);
            }
        }

        /// <summary>
        /// Returns a deep copy of the graph, or the default value after calling
        /// <paramref name="onFailure"/> when the graph cannot be copied.
        /// </summary>
        public static T Clone<T>(T graph, Action onFailure)
        {
            bool failed;
            var clone = Clone(graph, out failed);
            if (failed && onFailure != null)
                onFailure();
            return clone;
        }

        /// <summary>
        /// Returns a deep copy of the graph, or the default value after calling
        /// <paramref name="onFailure"/> with <paramref name="caption"/> when the graph cannot be copied.
        /// </summary>
        public static T Clone<T>(T graph, string caption, Action<string> onFailure)
        {
            return Clone(graph, () => onFailure(caption));
        }

        private static IGenericFormatter CreateFormatter(StreamingContext context)
        {
            return new GenericNormalisingBinaryFormatter
            {
                Context = context,
                SurrogateSelector = new CrossPlatformSurrogateSelector()
            };
        }
    }
}

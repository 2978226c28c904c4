using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Watches a <see cref="SerializationInfo"/> being filled from the stream.
    /// </summary>
    internal sealed class SerializationInfoMonitor : DeserializedObjectMonitor
    {
        public SerializationInfoMonitor(SerializationInfo info)
        {
            Info = info;
        }

        public SerializationInfo Info { get; private set; }
    }
}

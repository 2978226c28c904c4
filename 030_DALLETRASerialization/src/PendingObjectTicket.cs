using System;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Stands in for an object that is not yet recreated while a stream is decoded; the
    /// holder sets <see cref="ObjectSetter"/> and receives the object once it is complete.
    /// </summary>
    internal sealed class PendingObjectTicket
    {
        public Action<object> ObjectSetter { get; set; }

        public void Invoke(object obj)
        {
            var setter = ObjectSetter;
            if (setter != null)
                setter(obj);
        }
    }
}

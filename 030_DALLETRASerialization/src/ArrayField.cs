using System;
using System.IO;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// An array of any rank: its object id, then (when first met) its element type, rank and
    /// lengths, then its elements in row-major order.
    /// </summary>
    internal sealed class ArrayField : Field
    {
        public override FieldCode Code
        {
            get { return FieldCode.Array; }
        }

        protected override void WriteInternal<T>(T value, Stream stream, StreamingContext context, MetadataCache cache)
        {
            var array = (Array)(object)value;
            // The array type itself is not registered here; only its element type is, below.
            var regInfo = cache.Register(array, false);

            // Id and flag come first so that a repeated array costs only these two. The reader
            // reads them in this same order.
            stream.Write(regInfo.ObjectId);
            stream.Write(regInfo.IsNew);

            if (!regInfo.IsNew)
                return;

            stream.Write(cache.Register(regInfo.Type.GetElementType()));
            stream.Write(array.Rank);

            for (int d = 0; d < array.Rank; d++)
                stream.Write(array.GetLength(d));

            // Enumerating a multi-dimensional array visits the last index fastest, which is the
            // order the reader steps its indices.
            foreach (var element in array)
                cache.Encode(element, stream);
        }

        public override object Read(Stream stream, StreamingContext context, MetadataCache cache)
        {
            int objectId = stream.ReadInt32();
            bool isNew = stream.ReadBool();

            if (!isNew)
                return cache.GetRecreatedObject(objectId);

            var elementType = cache.GetType(stream.ReadInt32());
            var lengths = new int[stream.ReadInt32()];

            for (int d = 0; d < lengths.Length; d++)
                lengths[d] = stream.ReadInt32();

            var array = Array.CreateInstance(elementType, lengths);
            // Stored before its elements are read, so elements that refer back to this array get
            // the array itself, not a ticket.
            cache.StoreRecreatedObject(objectId, array);

            var indices = new int[lengths.Length];

            for (int i = 0; i < array.Length; i++)
            {
                var element = cache.Decode(stream);
                var pot = element as PendingObjectTicket;

                if (pot == null)
                {
                    array.SetValue(element, indices);
                }
                else
                {
                    // Copied because indices keeps changing after this; the setter runs later,
                    // when the object is stored.
                    var at = (int[])indices.Clone();
                    pot.ObjectSetter = o => array.SetValue(o, at);
                }

                // Next index in row-major order
                for (int d = lengths.Length - 1; d >= 0; d--)
                {
                    // For example, with lengths {2,3}, [0,2] becomes [1,0].
                    if (++indices[d] < lengths[d])
                        break;
                    indices[d] = 0;
                }
            }

            return array;
        }
    }
}

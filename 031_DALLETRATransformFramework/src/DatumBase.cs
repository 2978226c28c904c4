/*
 * Abstract contract for a keyed value: read-only key, settable value, presence flag and clearing.
 */
using System;

namespace DALLETRA.TransformFramework
{
	[Serializable]
    public abstract class DatumBase<K, V>
    {
        public abstract K Key { get; }
        public abstract V Value { get; set; }
        public abstract bool HasValue { get; }
        public abstract void ClearValue();
    }
}

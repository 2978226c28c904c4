/*
 * Closes GenericFormatter over NormalisingBinaryFormatter as a non-generic type.
 */
using System;

namespace DALLETRA.Serialization
{
    [Serializable()]
    public class GenericNormalisingBinaryFormatter : GenericFormatter<NormalisingBinaryFormatter>
    {
    }
}

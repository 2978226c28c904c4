using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Binds the generic formatter to BinaryFormatter and adds no members.
    /// </summary>
    [Serializable()]
    public class GenericBinaryFormatter : GenericFormatter<BinaryFormatter>
    {
    }
}

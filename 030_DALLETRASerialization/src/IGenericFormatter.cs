/*
 * Two formatter contracts with the same context, binder and surrogate-selector settings. The first
 * takes the object type as a type argument on each call; the second fixes it as the interface's
 * type parameter.
 */
using System.Runtime.Serialization;
using System.IO;

namespace DALLETRA.Serialization
{
	public interface IGenericFormatter
	{
		StreamingContext Context { get; set; }
		SerializationBinder Binder { get; set; }
		ISurrogateSelector SurrogateSelector { get; set; }

		T Deserialize<T>(Stream serializationStream);
		void Serialize<T>(Stream serializationStream, T graph);
	}

	public interface IGenericFormatter<T>
	{
		StreamingContext Context { get; set; }
		SerializationBinder Binder { get; set; }
		ISurrogateSelector SurrogateSelector { get; set; }

		T Deserialize(Stream serializationStream);
		void Serialize(Stream serializationStream, T graph);
	}
}

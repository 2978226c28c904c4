/*
 * Byte marker written before object data, telling Read which layout follows.
 */
namespace DALLETRA.Serialization
{
	internal enum FieldSource : byte
	{
		None,
		Surrogate,
		SerializableInterface,
		Reflection
	}
}

/*
 * Encodes the thirteen supported primitive types as a one-byte type index followed by the value,
 * and decodes the same layout. The index is each type's position in the table built by the static
 * constructor, so Write and Read switch on matching numbers.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.IO;
using System;

namespace DALLETRA.Serialization
{
	internal sealed class PrimitiveField : Field
	{
		static readonly Dictionary<Type, byte> s_primitiveTypes;

		static PrimitiveField()
		{
			s_primitiveTypes = new Dictionary<Type, byte>();
			PopulatePrimitiveTypeDictionary();
		}

		static void PopulatePrimitiveTypeDictionary()
		{
			byte index = 0;

			// This order defines the wire indices 0 to 12 (int is 5, for example); reordering the
			// list changes what both switch statements mean for existing data.
			foreach (var type in new[]
					{
						typeof(bool),
						typeof(byte),
						typeof(sbyte),
						typeof(short),
						typeof(ushort),
						typeof(int),
						typeof(uint),
						typeof(long),
						typeof(ulong),
						typeof(float),
						typeof(double),
						typeof(char),
						typeof(IntPtr)
					})
			{
				s_primitiveTypes[type] = index++;
			}
		}

		public override FieldCode Code
		{
			get
			{
				return FieldCode.Primitive;
			}
		}

		private static byte GetPrimitiveTypeIndex(Type type)
		{
			// A type missing from the table, such as decimal, makes the dictionary lookup throw
			// KeyNotFoundException.
			return s_primitiveTypes[type];
		}

		protected override void WriteInternal<T>(
			T value, Stream stream, StreamingContext context, MetadataCache cache)
		{
			byte tp = GetPrimitiveTypeIndex(value.GetType());
			stream.WriteByte(tp);

			switch (tp)
			{
				case 0: // boolean
					stream.Write(Convert.ToBoolean(value));
					break;
				case 1: // byte
					stream.WriteByte(Convert.ToByte(value));
					break;
				case 2: // sbyte
					stream.Write(Convert.ToSByte(value));
					break;
				case 3: // short
					stream.Write(Convert.ToInt16(value));
					break;
				case 4: // ushort
					stream.Write(Convert.ToUInt16(value));
					break;
				case 5: // int
					stream.Write(Convert.ToInt32(value));
					break;
				case 6: // uint
					stream.Write(Convert.ToUInt32(value));
					break;
				case 7: // long
					stream.Write(Convert.ToInt64(value));
					break;
				case 8: // ulong
					stream.Write(Convert.ToUInt64(value));
					break;
				case 9: // float
					stream.Write(Convert.ToSingle(value));
					break;
				case 10: // double
					stream.Write(Convert.ToDouble(value));
					break;
				case 11: // char
					stream.Write(Convert.ToChar(value));
					break;
				case 12:
					// Unboxed directly, because IntPtr does not implement IConvertible.
					stream.Write((IntPtr)(object)value);
					break;
				default:
					throw new SerializationException(GetErrorMessage(tp));
			}
		}

		private static string GetErrorMessage(int primitiveTypeIndex)
		{
			return string.Format(
				"Unknown primitive index: {0}", primitiveTypeIndex);
		}

		public override object Read(Stream stream, StreamingContext context, MetadataCache cache)
		{
			// ReadByte returns -1 at the end of the stream; this cast turns it into 255, which the
			// default case rejects.
			byte typeId = (byte)stream.ReadByte();

			switch (typeId)
			{
				case 0: // boolean
					return stream.ReadBool();
				case 1: // byte
					return (byte)stream.ReadByte();
				case 2: // sbyte
					return stream.ReadSByte();
				case 3: // short
					return stream.ReadInt16();
				case 4: // ushort
					return stream.ReadUInt16();
				case 5: // int
					return stream.ReadInt32();
				case 6: // uint
					return stream.ReadUInt32();
				case 7: // long
					return stream.ReadInt64();
				case 8: // ulong
					return stream.ReadUInt64();
				case 9: // float
					return stream.ReadSingle();
				case 10: // double
					return stream.ReadDouble();
				case 11: // char
					return stream.ReadChar();
				case 12:
					// The pointer width read here is chosen by the cache's
					// EncodingUsesLargePointerSize setting.
					return stream.ReadIntPtr(cache.EncodingUsesLargePointerSize);
				default:
					throw new SerializationException(GetErrorMessage(typeId));
			}
		}
	}
}

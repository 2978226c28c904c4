using System;
using System.IO;
using System.Text;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Reads and writes the values of the normalising binary format. Every value is written
    /// with a fixed width, whatever the runtime; strings are UTF-8 with a length prefix.
    /// </summary>
    internal static class StreamExtensions
    {
        /// <summary>
        /// Written as one byte; ReadBool takes any nonzero byte as true.
        /// </summary>
        public static void Write(this Stream stream, bool value) { stream.WriteByte(value ? (byte)1 : (byte)0); }
        public static void Write(this Stream stream, sbyte value) { stream.WriteByte((byte)value); }
        public static void Write(this Stream stream, short value) { WriteBytes(stream, BitConverter.GetBytes(value)); }
        public static void Write(this Stream stream, ushort value) { WriteBytes(stream, BitConverter.GetBytes(value)); }
        public static void Write(this Stream stream, int value) { WriteBytes(stream, BitConverter.GetBytes(value)); }
        public static void Write(this Stream stream, uint value) { WriteBytes(stream, BitConverter.GetBytes(value)); }
        public static void Write(this Stream stream, long value) { WriteBytes(stream, BitConverter.GetBytes(value)); }
        public static void Write(this Stream stream, ulong value) { WriteBytes(stream, BitConverter.GetBytes(value)); }
        public static void Write(this Stream stream, float value) { WriteBytes(stream, BitConverter.GetBytes(value)); }
        public static void Write(this Stream stream, double value) { WriteBytes(stream, BitConverter.GetBytes(value)); }
        /// <summary>
        /// Written as its two-byte UTF-16 code unit, so lone surrogates round-trip; UTF-8 could not
        /// carry them.
        /// </summary>
        public static void Write(this Stream stream, char value) { stream.Write((ushort)value); }
        /// <summary>
        /// Written as one byte, so only codes 0 to 255 survive the cast.
        /// </summary>
        public static void Write(this Stream stream, FieldCode value) { stream.WriteByte((byte)value); }
        public static void Write(this Stream stream, FieldSource value) { stream.WriteByte((byte)value); }

        /// <summary>
        /// Writes a pointer in the width of this process; the reader is told that width
        /// through <see cref="MetadataCache.EncodingUsesLargePointerSize"/>.
        /// </summary>
        public static void Write(this Stream stream, IntPtr value)
        {
            // This is 8 bytes in a 64-bit process and 4 in a 32-bit one.
            if (IntPtr.Size == 8)
                stream.Write(value.ToInt64());
            else
                stream.Write(value.ToInt32());
        }

        public static void Write(this Stream stream, string value)
        {
            // The prefix counts bytes, not chars: "é" is 1 char and 2 bytes. A null string throws
            // here.
            var bytes = Encoding.UTF8.GetBytes(value);
            stream.Write(bytes.Length);
            WriteBytes(stream, bytes);
        }

        public static bool ReadBool(this Stream stream) { return ReadBytes(stream, 1)[0] != 0; }
        public static sbyte ReadSByte(this Stream stream) { return (sbyte)ReadBytes(stream, 1)[0]; }
        public static short ReadInt16(this Stream stream) { return BitConverter.ToInt16(ReadBytes(stream, 2), 0); }
        public static ushort ReadUInt16(this Stream stream) { return BitConverter.ToUInt16(ReadBytes(stream, 2), 0); }
        public static int ReadInt32(this Stream stream) { return BitConverter.ToInt32(ReadBytes(stream, 4), 0); }
        public static uint ReadUInt32(this Stream stream) { return BitConverter.ToUInt32(ReadBytes(stream, 4), 0); }
        public static long ReadInt64(this Stream stream) { return BitConverter.ToInt64(ReadBytes(stream, 8), 0); }
        public static ulong ReadUInt64(this Stream stream) { return BitConverter.ToUInt64(ReadBytes(stream, 8), 0); }
        public static float ReadSingle(this Stream stream) { return BitConverter.ToSingle(ReadBytes(stream, 4), 0); }
        public static double ReadDouble(this Stream stream) { return BitConverter.ToDouble(ReadBytes(stream, 8), 0); }
        public static char ReadChar(this Stream stream) { return (char)stream.ReadUInt16(); }
        public static FieldCode ReadFieldCode(this Stream stream) { return (FieldCode)ReadBytes(stream, 1)[0]; }
        public static FieldSource ReadFieldSource(this Stream stream) { return (FieldSource)ReadBytes(stream, 1)[0]; }

        public static IntPtr ReadIntPtr(this Stream stream, bool large)
        {
            // large must be the stream's flag, not this process's. On a 32-bit process, a value
            // beyond the Int32 range makes new IntPtr(long) throw.
            return large ? new IntPtr(stream.ReadInt64()) : new IntPtr(stream.ReadInt32());
        }

        public static string ReadString(this Stream stream)
        {
            int length = stream.ReadInt32();
            // A length of 0 gives an empty string; a negative length fails when the array is
            // allocated.
            return Encoding.UTF8.GetString(ReadBytes(stream, length));
        }

        private static void WriteBytes(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            var bytes = new byte[count];
            int read = 0;
            while (read < count)
            {
                // Read may return fewer bytes than asked, so this loops. A result of 0 means the
                // stream ended, which throws instead of returning a partial value.
                int n = stream.Read(bytes, read, count - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return bytes;
        }
    }
}

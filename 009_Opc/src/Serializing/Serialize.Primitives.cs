/*
 * Converts built-in values to and from a binary form. Each value type has a pair of methods: one
 * writes into or reads from a byte array at a ref offset that it advances, and the other works on
 * a Stream. Numbers go through BitConverter in the host's byte order, strings and byte strings
 * carry an Int32 byte-count prefix with -1 for null, and DateTime becomes Int64 ticks counted from
 * 1601-01-01. Array decoders rely on runtime bounds checks, while stream decoders read through
 * ReadBytes and raise OpcException with BadDecodingError on short input. A Variant is written as a
 * header byte, then elements or a scalar, then optional dimensions.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Opc;
using Opc.Types;

namespace Opc.Serializing
{
    public partial class Serialize
    {
        /// <summary>
        /// Writes the UTF-8 byte count as an Int32 prefix, followed by the bytes; the count is of
        /// bytes, not characters, so "é" gives a prefix of 2. Null writes only the prefix -1, while
        /// an empty string writes 0 and no bytes, so a decoder can tell the two apart. The buffer
        /// must already have room for 4 plus the byte count from offset.
        /// </summary>
        public static void EncodeString(string obj, byte[] buffer, ref int offset)
        {
            if (obj == null)
            {
                EncodeInt32(-1, buffer, ref offset);
                return;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(obj);
            EncodeInt32(bytes.Length, buffer, ref offset);
            
            // If the buffer is too short Array.Copy throws, but by then offset has already moved 4
            // bytes past the prefix.
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        /// <summary>
        /// Same layout as the buffer overload; the prefix and the bytes are two separate writes to
        /// the stream.
        /// </summary>
        public static void EncodeString(string obj, System.IO.Stream stream)
        {
            if (obj == null)
            {
                EncodeInt32(-1, stream);
                return;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(obj);
            EncodeInt32(bytes.Length, stream);

            stream.Write(bytes, 0, bytes.Length);
        }

        public static void EncodeByte(byte obj, byte[] buffer, ref int offset)
        {
            buffer[offset++] = (byte)obj;
        }
        
        public static void EncodeByte(byte obj, System.IO.Stream stream)
        {
            stream.WriteByte((byte)obj);
        }
        
        /// <summary>
        /// Same prefix rule as strings: -1 for null, otherwise the byte count followed by the raw
        /// bytes. The bytes come from ByteString's conversion to byte[], and obj.Length decides how
        /// many of them are copied.
        /// </summary>
        public static void EncodeByteString(ByteString obj, byte[] buffer, ref int offset)
        {
            if (obj == null)
            {
                EncodeInt32(-1, buffer, ref offset);
                return;
            }

            EncodeInt32(obj.Length, buffer, ref offset);
            
            Array.Copy((byte[])obj, 0, buffer, offset, obj.Length);
            offset += obj.Length;
        }
        
        public static void EncodeByteString(ByteString obj, System.IO.Stream stream)
        {
            if (obj == null)
            {
                EncodeInt32(-1, stream);
                return;
            }

            EncodeInt32(obj.Length, stream);
            stream.Write((byte[])obj, 0, obj.Length);
        }

        /// <summary>
        /// Fixed-width numbers all follow one pattern. BitConverter yields the value's bytes in the
        /// host's byte order (see BitConverter.IsLittleEndian), they are copied at offset, and
        /// offset moves by their count, which is 2 here. The stream overloads write the same bytes.
        /// </summary>
        public static void EncodeUInt16(UInt16 obj, byte[] buffer, ref int offset)
        {
            byte[] bytes = BitConverter.GetBytes((UInt16)obj);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeUInt16(UInt16 obj, System.IO.Stream stream)
        {
            byte[] bytes = BitConverter.GetBytes((UInt16)obj);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Four bytes. Every length prefix goes through this, including the -1 null marker, which
        /// is written as FF FF FF FF.
        /// </summary>
        public static void EncodeInt32(Int32 obj, byte[] buffer, ref int offset)
        {
            byte[] bytes = BitConverter.GetBytes((Int32)obj);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeInt32(Int32 obj, System.IO.Stream stream)
        {
            byte[] bytes = BitConverter.GetBytes((Int32)obj);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void EncodeInt16(Int16 obj, byte[] buffer, ref int offset)
        {
            byte[] bytes = BitConverter.GetBytes((Int16)obj);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeInt16(Int16 obj, System.IO.Stream stream)
        {
            byte[] bytes = BitConverter.GetBytes((Int16)obj);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Eight bytes; DateTime values are written through this as a tick difference.
        /// </summary>
        public static void EncodeInt64(Int64 obj, byte[] buffer, ref int offset)
        {
            byte[] bytes = BitConverter.GetBytes((Int64)obj);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeInt64(Int64 obj, System.IO.Stream stream)
        {
            byte[] bytes = BitConverter.GetBytes((Int64)obj);
            stream.Write(bytes, 0, bytes.Length);
        }
        
        public static void EncodeUInt64(UInt64 obj, byte[] buffer, ref int offset)
        {
            byte[] bytes = BitConverter.GetBytes((UInt64)obj);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeUInt64(UInt64 obj, System.IO.Stream stream)
        {
            byte[] bytes = BitConverter.GetBytes((UInt64)obj);
            stream.Write(bytes, 0, bytes.Length);
        }
        
        /// <summary>
        /// The cast keeps the two's-complement bits, so -1 is written as 0xFF and 127 as 0x7F.
        /// </summary>
        public static void EncodeSByte(sbyte obj, byte [] buffer, ref int offset)
        {
            byte[] bytes = new byte[]{ (byte)obj };
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeSByte(sbyte obj, System.IO.Stream stream)
        {
            byte[] bytes = new byte[]{ (byte)obj };
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void EncodeUInt32(UInt32 obj, byte[] buffer, ref int offset)
        {
            byte[] bytes = BitConverter.GetBytes((UInt32)obj);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeUInt32(UInt32 obj, System.IO.Stream stream)
        {
            byte[] bytes = BitConverter.GetBytes((UInt32)obj);
            stream.Write(bytes, 0, bytes.Length);
        }
        
        /// <summary>
        /// Writes the 16 bytes of Guid.ToByteArray; DecodeGuid rebuilds the value with the
        /// Guid(byte[]) constructor, which reads that same layout.
        /// </summary>
        public static void EncodeGuid(Guid obj, byte[] buffer, ref int offset)
        {
            byte[] bytes = obj.ToByteArray();
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeGuid(Guid obj, System.IO.Stream stream)
        {
            byte[] bytes = obj.ToByteArray();
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// BitConverter turns a bool into one byte, 1 for true and 0 for false.
        /// </summary>
        public static void EncodeBoolean(bool obj, byte[] buffer, ref int offset)
        {
            byte[] bytes = BitConverter.GetBytes((Boolean)obj);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeBoolean(bool obj, System.IO.Stream stream)
        {
            byte[] bytes = BitConverter.GetBytes((Boolean)obj);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Stores the time as the Int64 count of 100-nanosecond ticks since 1601-01-01.
        /// DateTime(1,1,1) is mapped to 1601-01-01 first, so it is written as 0 rather than as a
        /// large negative number. Local times are shifted to UTC, while Utc and Unspecified values
        /// are used as they are. For example, 1601-01-02 00:00 gives 86,400 s × 10,000,000 =
        /// 864,000,000,000 ticks.
        /// </summary>
        public static void EncodeDateTime(DateTime obj, byte[] buffer, ref int offset)
        {
            // check for the 'zero' time which is DateTime(1, 1, 1), 12:00:00
            if (obj == new DateTime(1, 1, 1))
			{
				// Reached for DateTime(1,1,1) of any Kind, because DateTime equality compares
				// ticks and ignores Kind.
				obj = new DateTime(1601, 1, 1);
			}
		
			// convert to UTC time.
			else if (obj.Kind == DateTimeKind.Local)
			{
				// Only reached for non-zero times; the local time zone rules decide the size of
				// the shift.
				obj = obj.ToUniversalTime();
            }

            // Times before 1601 give a negative value, which is still written as it is.
            EncodeInt64(obj.Ticks - new DateTime(1601, 1, 1).Ticks, buffer, ref offset);
        }
        
        /// <summary>
        /// Same mapping as the buffer overload, ending in the stream form of EncodeInt64.
        /// </summary>
        public static void EncodeDateTime(DateTime obj, System.IO.Stream stream)
        {
            // check for the 'zero' time which is DateTime(1, 1, 1), 12:00:00
            if (obj == new DateTime(1, 1, 1))
			{
				obj = new DateTime(1601, 1, 1);
			}
		
			// convert to UTC time.
			else if (obj.Kind == DateTimeKind.Local)
			{
				obj = obj.ToUniversalTime();
            }

            EncodeInt64(obj.Ticks - new DateTime(1601, 1, 1).Ticks, stream);
        }

        /// <summary>
        /// Eight IEEE 754 bytes in host order; NaN and the infinities are copied bit for bit.
        /// </summary>
        public static void EncodeDouble(double obj, byte[] buffer, ref int offset)
        {
            byte[] bytes = BitConverter.GetBytes((Double)obj);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeDouble(double obj, System.IO.Stream stream)
        {
            byte[] bytes = BitConverter.GetBytes((Double)obj);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Four IEEE 754 bytes in host order.
        /// </summary>
        public static void EncodeSingle(float obj, byte[] buffer, ref int offset)
        {
            byte[] bytes = BitConverter.GetBytes((Single)obj);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
        
        public static void EncodeSingle(float obj, System.IO.Stream stream)
        {
            byte[] bytes = BitConverter.GetBytes((Single)obj);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads the Int32 prefix, then that many UTF-8 bytes. A prefix of -1 returns null. Any
        /// other negative length, or one that runs past the buffer, throws OpcException with
        /// BadDecodingError before any bytes are touched. The check uses buffer.Length - offset
        /// rather than offset + length, so a huge length cannot overflow. With a 10-byte buffer and
        /// offset 4 after the prefix, a length of 7 exceeds the 6 bytes left and is rejected.
        /// Invalid UTF-8 sequences are replaced by Encoding.UTF8, not rejected.
        /// </summary>
        public static string DecodeString(byte[] buffer, ref int offset)
        {
            // This call throws from BitConverter on its own if fewer than 4 bytes remain.
            int length = DecodeInt32(buffer, ref offset);
            
            if (length == -1)
            {
                return null;
            }

            if (length < 0 || length > buffer.Length - offset)
            {
                throw new OpcException("Couldn't decode string", StatusCodes.BadDecodingError);
            }
            
            string obj = Encoding.UTF8.GetString(buffer, offset, length);
            offset += length;
            return obj;
        }
        
        /// <summary>
        /// Stream form. The length cannot be checked against the input up front, so ReadBytes does
        /// the reading and the size of its result is compared with the prefix. A zero length
        /// returns an empty string without reading, and -1 returns null.
        /// </summary>
        public static string DecodeString(System.IO.Stream stream)
        {
            int length = DecodeInt32(stream);
            
            if (length == -1)
            {
                return null;
            }
            
            if (length < 0)
            {
                throw new OpcException("Couldn't decode string", StatusCodes.BadDecodingError);
            }
            
            if (length == 0)
            {
                return "";
            }

            byte[] buffer = ReadBytes(stream, length);
            
            // A short result means the stream ended early, or a seekable stream had too few bytes
            // left; either way it is reported as a decoding error.
            if (length != buffer.Length)
            {
                throw new OpcException("Couldn't decode string", StatusCodes.BadDecodingError);
            }
            
            return Encoding.UTF8.GetString(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Reads up to length bytes and returns what it got, which may be fewer. Callers pass only
        /// non-negative lengths and treat a shorter array as failure. A seekable stream with fewer
        /// remaining bytes than length gets an empty array without any read, so its position is
        /// unchanged.
        /// </summary>
        private static byte[] ReadBytes(System.IO.Stream stream, int length)
        {
            if (stream.CanSeek && length > stream.Length - stream.Position)
            {
                return new byte[0];
            }

            using (MemoryStream bytes = new MemoryStream())
            {
                // Reading in chunks of at most 4096 bytes means a large declared length does not
                // allocate its full size up front; memory grows only with the bytes that actually
                // arrive. For length 10000 the chunk is 4096 bytes, and reads of 4096, 4096 and
                // 1808 fill it if the stream returns full chunks. A length of 0 makes an empty
                // chunk and skips the loop.
                byte[] chunk = new byte[Math.Min(length, 4096)];
                int remaining = length;

                while (remaining > 0)
                {
                    int read = stream.Read(chunk, 0, Math.Min(remaining, chunk.Length));

                    // Read returns 0 at the end of the stream; breaking here returns the partial
                    // data collected so far.
                    if (read <= 0)
                    {
                        break;
                    }

                    bytes.Write(chunk, 0, read);
                    remaining -= read;
                }

                return bytes.ToArray();
            }
        }

        /// <summary>
        /// Advances offset by one. Like the other array decoders it has no explicit bounds test and
        /// relies on the runtime's index check.
        /// </summary>
        public static byte DecodeByte(byte[] buffer, ref int offset)
        {
            return buffer[offset++];
        }
        
        /// <summary>
        /// ReadByte returns -1 at the end of the stream, and the cast turns that into 255 instead
        /// of raising an error.
        /// </summary>
        public static byte DecodeByte(System.IO.Stream stream)
        {
			return (byte)stream.ReadByte();
        }
        
        /// <summary>
        /// Same prefix and range checks as DecodeString. The bytes are copied into a new array, so
        /// the result does not share storage with buffer.
        /// </summary>
        public static ByteString DecodeByteString(byte[] buffer, ref int offset)
        {
            int length = DecodeInt32(buffer, ref offset);
            
            if (length == -1)
            {
                return null;
            }
            
            if (length < 0 || length > buffer.Length - offset)
            {
                throw new OpcException("Couldn't decode byte string", StatusCodes.BadDecodingError);
            }
            
            byte[] obj = new byte[length];
            Array.Copy(buffer, offset, obj, 0, length);
            offset += length;
            return (ByteString)obj;
        }
        
        /// <summary>
        /// A zero length gives an empty ByteString without reading; otherwise a short ReadBytes
        /// result is a decoding error.
        /// </summary>
        public static ByteString DecodeByteString(System.IO.Stream stream)
        {
            int length = DecodeInt32(stream);

            if (length == -1)
            {
                return null;
            }
            
            if (length < 0)
            {
                throw new OpcException("Couldn't decode byte string", StatusCodes.BadDecodingError);
            }
            
            if (length == 0)
            {
                return (ByteString)new byte[0];
            }

            byte[] bytes = ReadBytes(stream, length);

            if (length != bytes.Length)
            {
                throw new OpcException("Couldn't decode byte string", StatusCodes.BadDecodingError);
            }

            return (ByteString)bytes;
        }

        /// <summary>
        /// Fixed-width buffer decoders read with BitConverter at offset, in host byte order, and
        /// advance offset by the width only after the read succeeds. If fewer bytes remain,
        /// BitConverter throws and offset is left unchanged.
        /// </summary>
        public static UInt16 DecodeUInt16(byte[] buffer, ref int offset)
        {
            UInt16 obj = BitConverter.ToUInt16(buffer, offset);
            offset += 2;
            return obj;
        }
        
        /// <summary>
        /// Fixed-width stream decoders ask ReadBytes for the width, written as bits/8 (16/8 = 2),
        /// and throw OpcException with BadDecodingError if fewer bytes arrive.
        /// </summary>
        public static UInt16 DecodeUInt16(System.IO.Stream stream)
        {
            byte[] bytes = ReadBytes(stream, 16/8);
            if (bytes.Length != 16/8)
            {
                throw new OpcException("Couldn't decode uint16", StatusCodes.BadDecodingError);
            }
			return BitConverter.ToUInt16(bytes, 0);
        }

        /// <summary>
        /// Every length prefix is read through this, so a truncated prefix fails here first.
        /// </summary>
        public static Int32 DecodeInt32(byte[] buffer, ref int offset)
        {
            Int32 obj = BitConverter.ToInt32(buffer, offset);
            offset += 4;
            return obj;
        }
        
        public static Int32 DecodeInt32(System.IO.Stream stream)
        {
            byte[] bytes = ReadBytes(stream, 32/8);
            if (bytes.Length != 32/8)
            {
                throw new OpcException("Couldn't decode int32", StatusCodes.BadDecodingError);
            }
			return BitConverter.ToInt32(bytes, 0);
        }

        public static Int16 DecodeInt16(byte[] buffer, ref int offset)
        {
            Int16 obj = BitConverter.ToInt16(buffer, offset);
            offset += 2;
            return obj;
        }
        
        public static Int16 DecodeInt16(System.IO.Stream stream)
        {
            byte[] bytes = ReadBytes(stream, 16/8);
            if (bytes.Length != 16/8)
            {
                throw new OpcException("Couldn't decode int16", StatusCodes.BadDecodingError);
            }
			return BitConverter.ToInt16(bytes, 0);
        }

        public static Int64 DecodeInt64(byte[] buffer, ref int offset)
        {
            Int64 obj = BitConverter.ToInt64(buffer, offset);
            offset += 8;
            return obj;
        }
        
        /// <summary>
        /// DecodeDateTime reads its tick count through this, so a short stream fails here before
        /// any DateTime is built.
        /// </summary>
        public static Int64 DecodeInt64(System.IO.Stream stream)
        {
            byte[] bytes = ReadBytes(stream, 64/8);
            if (bytes.Length != 64/8)
            {
                throw new OpcException("Couldn't decode int64", StatusCodes.BadDecodingError);
            }
			return BitConverter.ToInt64(bytes, 0);
        }

        public static UInt64 DecodeUInt64(byte[] buffer, ref int offset)
        {
            UInt64 obj = BitConverter.ToUInt64(buffer, offset);
            offset += 8;
            return obj;
        }
        
        public static UInt64 DecodeUInt64(System.IO.Stream stream)
        {
            byte[] bytes = ReadBytes(stream, 64/8);
            if (bytes.Length != 64/8)
            {
                throw new OpcException("Couldn't decode uint64", StatusCodes.BadDecodingError);
            }
			return BitConverter.ToUInt64(bytes, 0);
        }
        
        /// <summary>
        /// The cast reinterprets the byte, so 0xFF becomes -1.
        /// </summary>
        public static sbyte DecodeSByte(byte[] buffer, ref int offset)
        {
            return (sbyte)buffer[offset++];
        }
        
        /// <summary>
        /// At the end of the stream ReadByte returns -1, which casts to an sbyte of -1, the same
        /// value an encoded 0xFF gives.
        /// </summary>
        public static sbyte DecodeSByte(System.IO.Stream stream)
        {
            return (sbyte)stream.ReadByte();
        }

        public static UInt32 DecodeUInt32(byte[] buffer, ref int offset)
        {
            UInt32 obj = BitConverter.ToUInt32(buffer, offset);
            offset += 4;
            return obj;
        }
        
        public static UInt32 DecodeUInt32(System.IO.Stream stream)
        {
            byte[] bytes = ReadBytes(stream, 32/8);
            if (bytes.Length != 32/8)
            {
                throw new OpcException("Couldn't decode uint32", StatusCodes.BadDecodingError);
            }
			return BitConverter.ToUInt32(bytes, 0);
        }
        
        /// <summary>
        /// Copies 16 bytes into a new array for the Guid constructor. Array.Copy throws if fewer
        /// than 16 bytes remain, and offset is then left unchanged.
        /// </summary>
        public static Guid DecodeGuid(byte[] buffer, ref int offset)
        {
            byte[] bytes = new byte[128/8];
            Array.Copy(buffer, offset, bytes, 0, bytes.Length);
            offset += bytes.Length;
            return new Guid(bytes);
        }
        
        public static Guid DecodeGuid(System.IO.Stream stream)
        {
            byte[] bytes = ReadBytes(stream, 128/8);
            if (bytes.Length != 128/8)
            {
                throw new OpcException("Couldn't decode guid", StatusCodes.BadDecodingError);
            }
			return new Guid(bytes);
        }

        /// <summary>
        /// Only a byte of exactly 1 is true; 0, 2 or any other value reads as false.
        /// </summary>
        public static bool DecodeBoolean(byte[] buffer, ref int offset)
        {
            return buffer[offset++] == 1;
        }
        
        /// <summary>
        /// At the end of the stream DecodeByte gives 255, which reads as false.
        /// </summary>
        public static bool DecodeBoolean(System.IO.Stream stream)
        {
            return DecodeByte(stream) == 1;
        }
        
        /// <summary>
        /// Adds the 1601-01-01 ticks back and marks the result Utc. An encoded 0 therefore comes
        /// back as 1601-01-01 UTC, not as DateTime(1,1,1), and a Local time comes back as its UTC
        /// equivalent. A value that lands outside DateTime's range makes the constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime DecodeDateTime(byte[] buffer, ref int offset)
        {
            return new DateTime(DecodeInt64(buffer, ref offset) + new DateTime(1601, 1, 1).Ticks, DateTimeKind.Utc);
        }

        public static DateTime DecodeDateTime(System.IO.Stream stream)
        {
            return new DateTime(DecodeInt64(stream) + new DateTime(1601, 1, 1).Ticks, DateTimeKind.Utc);
        }

        public static double DecodeDouble(byte[] buffer, ref int offset)
        {
            double obj = BitConverter.ToDouble(buffer, offset);
            offset += 8;
            return obj;
        }
        
        public static double DecodeDouble(System.IO.Stream stream)
        {
            byte[] bytes = ReadBytes(stream, 64/8);
            if (bytes.Length != 64/8)
            {
                throw new OpcException("Couldn't decode double", StatusCodes.BadDecodingError);
            }
			return BitConverter.ToDouble(bytes, 0);
        }

        public static float DecodeSingle(byte[] buffer, ref int offset)
        {
            float obj = BitConverter.ToSingle(buffer, offset);
            offset += 4;
            return obj;
        }
        
        public static float DecodeSingle(System.IO.Stream stream)
        {
            byte[] bytes = ReadBytes(stream, 32/8);
            if (bytes.Length != 32/8)
            {
                throw new OpcException("Couldn't decode single", StatusCodes.BadDecodingError);
            }
			return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>
        /// Wraps the rest of buffer from offset in a writable MemoryStream that cannot grow, so the
        /// stream overload writes straight into buffer. The stream's Position counts from offset,
        /// so adding it moves offset past exactly the bytes written. Running out of room makes the
        /// MemoryStream throw NotSupportedException.
        /// </summary>
        public static void EncodeVariant(Variant obj, byte[] buffer, ref int offset)
        {
            MemoryStream stream = new MemoryStream(buffer, offset, buffer.Length-offset, true);
            EncodeVariant(obj, stream);
            offset += (int)stream.Position;
        }
        
        /// <summary>
        /// Writes a header byte, then either an array or a single scalar, then the dimensions if
        /// the header flags them. A decoder needs this header to know which of these follow.
        /// </summary>
        public static void EncodeVariant(Variant obj, System.IO.Stream stream)
        {
            if (obj == null)
            {
                // A null Variant is encoded as whatever Variant(null) holds, so a header byte is
                // always written.
                obj = new Variant(null);
            }
        
            // The header packs the type code into the low bits, with bit 6 for dimensions present
            // and bit 7 for an array. The parts are added, so the code has to stay below 64 to
            // keep clear of the flags. For a type whose code is 6 with both flags set, the byte is
            // 6 + 64 + 128 = 198.
            EncodeByte(
                (byte)((Int32)0x00 +
                ((Int32)((byte)obj.VariantType) <<  0) +
                ((obj.ArrayDimensionsSpecified  ? 1 : 0) << 6) +
                ((obj.ArrayLengthSpecified      ? 1 : 0) << 7)),
                stream);

            if (obj.ArrayLengthSpecified)
            {
                // A null array writes length -1 and no elements, while the header still marks it
                // as an array.
                if (obj.IsNull)
                {
                    EncodeInt32(-1, stream);
                }
                else
                {
                    EncodeInt32(obj.ArrayLength, stream);

                    // Each element is cast to the typed array that matches VariantType and written
                    // with that type's encoder, with no header per element. An element type that
                    // has no branch in this chain writes nothing for that element, although the
                    // count has already been written.
                    for (int i = 0; i < obj.ArrayLength; i++)
                    {
                        if (obj.VariantType == BuiltInType.Boolean)
                        {
                            EncodeBoolean(((bool[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.SByte)
                        {
                            EncodeSByte(((sbyte[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.Byte)
                        {
                            EncodeByte(((byte[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.Int16)
                        {
                            EncodeInt16(((short[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.UInt16)
                        {
                            EncodeUInt16(((ushort[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.Int32)
                        {
                            EncodeInt32(((int[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.UInt32)
                        {
                            EncodeUInt32(((uint[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.Int64)
                        {
                            EncodeInt64(((long[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.UInt64)
                        {
                            EncodeUInt64(((ulong[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.Float)
                        {
                            EncodeSingle(((float[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.Double)
                        {
                            EncodeDouble(((double[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.String)
                        {
                            EncodeString(((string[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.DateTime)
                        {
                            EncodeDateTime(((DateTime[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.Guid)
                        {
                            EncodeGuid(((Guid[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.ByteString)
                        {
                            EncodeByteString(((ByteString[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.XmlElement)
                        {
                            EncodeXmlElement(((XmlElement[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.NodeId)
                        {
                            EncodeNodeId(((NodeId[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.ExpandedNodeId)
                        {
                            EncodeExpandedNodeId(((ExpandedNodeId[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.StatusCode)
                        {
                            // The status code passes through uint to int with its bits kept, so
                            // 0x80000000 becomes int.MinValue and is written as the same four
                            // bytes.
                            EncodeInt32((int)(uint)((StatusCodes[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.QualifiedName)
                        {
                            EncodeQualifiedName(((QualifiedName[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.LocalizedText)
                        {
                            EncodeLocalizedText(((LocalizedText[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.ExtensionObject)
                        {
                            EncodeExtensionObject(((ExtensionObject[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.DataValue)
                        {
                            EncodeDataValue(((DataValue[])obj)[i], stream);
                        }

                        else if (obj.VariantType == BuiltInType.DiagnosticInfo)
                        {
                            EncodeDiagnosticInfo(((DiagnosticInfo[])obj)[i], stream);
                        }
                    }
                }
            }
            else
            {
                // A scalar writes just its value, laid out as the matching encoder writes a
                // standalone field. A VariantType with no case here leaves only the header byte
                // written.
                switch (obj.VariantType)
                {
                    case BuiltInType.Boolean: { EncodeBoolean((bool)obj, stream); break; }
                    case BuiltInType.Byte: { EncodeByte((byte)obj, stream); break; }
                    case BuiltInType.ByteString: { EncodeByteString((ByteString)obj, stream); break; }
                    case BuiltInType.DataValue: { EncodeDataValue((DataValue)obj, stream); break; }
                    case BuiltInType.DateTime: { EncodeDateTime((DateTime)obj, stream); break; }
                    case BuiltInType.DiagnosticInfo: { EncodeDiagnosticInfo((DiagnosticInfo)obj, stream); break; }
                    case BuiltInType.Double: { EncodeDouble((Double)obj, stream); break; }
                    // An enumeration is written as its Int32 value through Convert.ChangeType,
                    // which throws OverflowException if the underlying value does not fit.
                    case BuiltInType.Enumeration: { EncodeInt32((Int32)System.Convert.ChangeType(((Enum)obj), typeof(Int32)), stream); break; }
                    case BuiltInType.ExpandedNodeId: { EncodeExpandedNodeId((ExpandedNodeId)obj, stream); break; }
                    case BuiltInType.ExtensionObject: { EncodeExtensionObject((ExtensionObject)obj, stream); break; }
                    case BuiltInType.Float: { EncodeSingle((float)obj, stream); break; }
                    case BuiltInType.Guid: { EncodeGuid((Guid)obj, stream); break; }
                    case BuiltInType.Int16: { EncodeInt16((Int16)obj, stream); break; }
                    case BuiltInType.Int32: { EncodeInt32((Int32)obj, stream); break; }
                    case BuiltInType.Int64: { EncodeInt64((Int64)obj, stream); break; }
                    case BuiltInType.LocalizedText: { EncodeLocalizedText((LocalizedText)obj, stream); break; }
                    case BuiltInType.NodeId: { EncodeNodeId((NodeId)obj, stream); break; }
                    case BuiltInType.QualifiedName: { EncodeQualifiedName((QualifiedName)obj, stream); break; }
                    case BuiltInType.SByte: { EncodeSByte((sbyte)obj, stream); break; }
                    // Same bit-preserving reinterpretation as in the array branch.
                    case BuiltInType.StatusCode: { EncodeInt32((Int32)(UInt32)((StatusCodes)obj), stream); break; }
                    case BuiltInType.String: { EncodeString((string)obj, stream); break; }
                    case BuiltInType.UInt16: { EncodeUInt16((UInt16)obj, stream); break; }
                    case BuiltInType.UInt32: { EncodeUInt32((UInt32)obj, stream); break; }
                    case BuiltInType.UInt64: { EncodeUInt64((UInt64)obj, stream); break; }
                    case BuiltInType.XmlElement: { EncodeXmlElement((XmlElement)obj, stream); break; }
                }
            }

            // Dimensions come after the value. Null writes -1; otherwise a count is written, then
            // each dimension as an Int32, so two dimensions of 2 and 3 add 4 + 4 + 4 = 12 bytes.
            if (obj.ArrayDimensionsSpecified)
            {
                if (obj.ArrayDimensions == null)
                {
                    EncodeInt32(-1, stream);
                }
                else
                {
                    EncodeInt32(obj.ArrayDimensions.Length, stream);

                    for (int i = 0; i < obj.ArrayDimensions.Length; i++)
                    {
                        EncodeInt32(obj.ArrayDimensions[i], stream);
                    }
                }
            }
        }
        
        /// <summary>
        /// Wraps the rest of buffer in a read-only MemoryStream and advances offset by however many
        /// bytes the stream overload consumed, measured from offset.
        /// </summary>
        public static Variant DecodeVariant(byte[] buffer, ref int offset)
        {
            MemoryStream stream = new MemoryStream(buffer, offset, buffer.Length-offset, false);
            Variant obj = DecodeVariant(stream);
            offset += (int)stream.Position;
            return obj;
        }
    }
}

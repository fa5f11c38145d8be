/*
 * Serializes and parses version 2 SLP messages in a byte array the caller supplies, using
 * big-endian 16-, 24- and 32-bit integers and UTF-8 strings with a 16-bit length prefix. Each
 * public Encode method first stamps its message type into the header. It then writes the header
 * and the body field by field through the private primitive helpers. Last, it patches the 24-bit
 * total length at bytes 2 to 4 of the message. Each Decode method reads in the same order into a
 * new message object, adding up the byte count each helper returns. The caller owns the buffer and
 * must size it for the whole message, because no method here grows or reallocates it.
 */
#region Using Directives
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
#endregion

#pragma warning disable 1591

namespace Slp
{
	/// <summary>
	/// Holds no state: every member is static and works only on the array and offset passed in.
	/// </summary>
	public class SlpProtocol
	{
		/// <summary>
		/// Attempts at partially decoding the version-independent header of the SLP message 
		/// </summary>
		public static SlpMessageType GetMessageType(byte[] message, int offset) { return (SlpMessageType)message[offset + 1]; }
		/// <summary>
		/// Returns -1 when the array is null, shorter than six bytes, or has a first byte other
		/// than 2. Otherwise it returns the 24-bit big-endian value at bytes 2 to 4. For example,
		/// bytes 02 01 00 01 2C give 0x00012C, which is 300.
		/// </summary>
		public static int GetMessageLength(byte[] message, int offset)
		{
			if (message == null) return -1;
			if (message.Length < 6) return -1;
			if (message[0] != 2) return -1;
			uint messageLength = 0;
			DecodeUInt24(message, 2, out messageLength);
			return (int)messageLength;
		}
		/// <summary>
		/// Every Encode method calls this last, once the body's size is known. It overwrites
		/// whatever Length the header was written with.
		/// </summary>
		private static void SetMessageLength(ref byte[] message, int offset, uint value)
		{ EncodeUInt24(ref message, offset + 2, value); }

		/// <summary>
		/// Encodes and decodes the basic data types of the SLP protocol
		/// </summary>
		private static int DecodeUInt16(byte[] message, int offset, out UInt16 value)
		{
			// Big-endian: the first byte is the high byte, so 0x12 0x34 reads as 0x1234. Returning
			// 2 lets callers advance their running cursor.
			value = (UInt16)(message[offset] << 8 | message[offset + 1]);
			return 2;
		}
		private static int EncodeUInt16(ref byte[] message, int offset, UInt16 value)
		{
			// Writes the high byte first to match DecodeUInt16, so 0xABCD becomes 0xAB then 0xCD.
			// The array needs two bytes of room at offset, or the indexing throws.
			message[offset] = (byte)((value & 0xFF00) >> 8);
			message[offset + 1] = (byte)(value & 0x00FF);
			return 2;
		}
		private static int DecodeUInt24(byte[] message, int offset, out UInt32 value)
		{
			// Three-byte value used for the message length and extension offsets, so the largest
			// value it can hold is 0xFFFFFF (16777215).
			value = (UInt32)(message[offset] << 16 | message[offset + 1] << 8 | message[offset + 2]);
			return 3;
		}
		private static int EncodeUInt24(ref byte[] message, int offset, UInt32 value)
		{
			// Only the low 24 bits are kept, so 0x01000005 is written as 00 00 05.
			message[offset] = (byte)((value & 0xFF0000) >> 16);
			message[offset + 1] = (byte)((value & 0x00FF00) >> 8);
			message[offset + 2] = (byte)(value & 0x0000FF);
			return 3;
		}
		private static int DecodeUInt32(byte[] message, int offset, out UInt32 value)
		{
			// Shifting a first byte of 0x80 or more by 24 gives a negative int, but the cast to
			// UInt32 keeps the same bits, so 0xFF 00 00 01 still reads as 0xFF000001.
			value = (UInt32)(message[offset] << 24 | message[offset + 1] << 16 | message[offset + 2] << 8 | message[offset + 3]);
			return 4;
		}
		private static int EncodeUInt32(ref byte[] message, int offset, UInt32 value)
		{
			message[offset] = (byte)((value & 0xFF000000) >> 24);
			message[offset + 1] = (byte)((value & 0x00FF0000) >> 16);
			message[offset + 2] = (byte)((value & 0x0000FF00) >> 8);
			message[offset + 3] = (byte)(value & 0x000000FF);
			return 4;
		}
		private static int DecodeString(byte[] message, int offset, out string value)
		{
			value = null;
			UInt16 lenghtOfString; DecodeUInt16(message, offset, out lenghtOfString);
			// A zero length prefix leaves value null and consumes only the two prefix bytes.
			if (lenghtOfString <= 0) return 2;
			// When the declared length runs past the end of the array, the method returns -1 and
			// leaves value null instead of reading out of range. For example, a prefix of 10 with
			// only 6 bytes left after it.
			if (lenghtOfString > (message.Length - offset - 2)) return -1;
			// The prefix is treated as a byte count, and those bytes are decoded as UTF-8.
			value = System.Text.Encoding.UTF8.GetString(message, offset + 2, lenghtOfString);
			return 2 + lenghtOfString;
		}
		private static int EncodeString(ref byte[] message, int offset, string value)
		{
			// Null and empty strings both become a bare zero prefix, which DecodeString turns back
			// into null, so an empty string does not come back as empty.
			if (value == null || value.Length <= 0) return EncodeUInt16(ref message, offset, 0);
			// The prefix holds the string's character count, capped at 65535.
			int encodedLength = EncodeUInt16(ref message, offset, (UInt16)Math.Min(value.Length, 65535));
			// GetBytes returns the number of bytes it wrote. Added to the two prefix bytes, this
			// gives the return value, so "abc" returns 5.
			encodedLength += System.Text.Encoding.UTF8.GetBytes(value, 0, Math.Min(value.Length, 65535), message, offset + encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the authentication blocks in the SLP protocol
		/// </summary>
		public const byte SUPPORTED_VERSION = 2;
		/// <summary>
		/// Reads a one-byte block count, then that many blocks. A count of 0 leaves value null and
		/// consumes one byte.
		/// </summary>
		private static int DecodeAuthenticationBlocks(byte[] message, int offset, out SlpAuthenticationBlock[] value)
		{
			int encodedLength = 0;
			byte blockCount = 0; blockCount = message[offset + encodedLength++];
			if (blockCount > 0) value = new SlpAuthenticationBlock[blockCount];
			else value = null;
			for (int i = 0; i < blockCount; i++)
			{
				value[i] = new SlpAuthenticationBlock();
				encodedLength += DecodeUInt16(message, offset + encodedLength, out value[i].BlockStructureDescriptor);
				encodedLength += DecodeUInt16(message, offset + encodedLength, out value[i].AuthenticationBlockLength);
				encodedLength += DecodeUInt32(message, offset + encodedLength, out value[i].Timestamp);
				encodedLength += DecodeString(message, offset + encodedLength, out value[i].SLP_SPI);
				// The fields before the opaque part take 10 bytes: 2+2+4, plus the SPI's 2-byte
				// prefix. The opaque part is AuthenticationBlockLength minus 10 minus the SPI
				// length. For example, a length of 30 with SPI "abc" leaves 17 bytes.
				value[i].StructuredAuthenticationBlock = new byte[value[i].AuthenticationBlockLength - 10 - (value[i].SLP_SPI != null ? value[i].SLP_SPI.Length : 0)];
				if (value[i].StructuredAuthenticationBlock.Length > 0)
					Array.Copy(message, offset + encodedLength, value[i].StructuredAuthenticationBlock, 0, value[i].StructuredAuthenticationBlock.Length);
				// Advances past the opaque bytes so the next block's descriptor is read from the
				// right place.
				encodedLength += value[i].StructuredAuthenticationBlock.Length;
			}
			return encodedLength;
		}
		/// <summary>
		/// The count is written as one byte, so the caller must keep the array at 255 blocks or
		/// fewer; a null array writes a zero count. AuthenticationBlockLength is written as
		/// supplied and is not recomputed, so the caller must set it to match the SPI and the
		/// opaque data.
		/// </summary>
		public static int EncodeAuthenticationBlocks(ref byte[] message, int offset, SlpAuthenticationBlock[] value)
		{
			int encodedLength = 0;
			message[offset + encodedLength++] = value != null ? (byte)value.Length : (byte)0;
			if (value != null)
			{
				for (int i = 0; i < value.Length; i++)
				{
					encodedLength += EncodeUInt16(ref message, offset + encodedLength, value[i].BlockStructureDescriptor);
					encodedLength += EncodeUInt16(ref message, offset + encodedLength, value[i].AuthenticationBlockLength);
					encodedLength += EncodeUInt32(ref message, offset + encodedLength, value[i].Timestamp);
					encodedLength += EncodeString(ref message, offset + encodedLength, value[i].SLP_SPI);
					// StructuredAuthenticationBlock must be non-null, since Array.Copy throws on a
					// null source.
					Array.Copy(value[i].StructuredAuthenticationBlock, 0, message, offset + encodedLength, value[i].StructuredAuthenticationBlock.Length);
					encodedLength += value[i].StructuredAuthenticationBlock.Length;
				}
			}
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the basic content of the funtional part of the SLP messages of all types
		/// </summary>
		private static int DecodeUrlEntry(byte[] message, int offset, out SlpUrlEntry value)
		{
			int encodedLength = 0;
			value = new SlpUrlEntry();
			// URL entry layout: one reserved byte, a 16-bit lifetime, the URL string, then
			// authentication blocks. The return value is the sum of all four parts.
			value.Reserved = message[offset + encodedLength++];
			encodedLength += DecodeUInt16(message, offset + encodedLength, out value.Lifetime);
			encodedLength += DecodeString(message, offset + encodedLength, out value.Url);
			encodedLength += DecodeAuthenticationBlocks(message, offset + encodedLength, out value.AuthenticationBlocks);
			return encodedLength;
		}
		private static int EncodeUrlEntry(ref byte[] message, int offset, SlpUrlEntry value)
		{
			int encodedLength = 0;
			// Writes in exactly the order DecodeUrlEntry reads.
			message[offset + encodedLength++] = value.Reserved;
			encodedLength += EncodeUInt16(ref message, offset + encodedLength, value.Lifetime);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.Url);
			encodedLength += EncodeAuthenticationBlocks(ref message, offset + encodedLength, value.AuthenticationBlocks);
			return encodedLength;
		}
		/// <summary>
		/// The fixed part is a version byte, a function ID byte, a 24-bit length, 16-bit flags, a
		/// 24-bit next-extension offset and a 16-bit XID, which is 12 bytes before the language tag
		/// string. The returned count covers only this part. Extension bytes are located by offset
		/// and not counted, so body decoding continues right after the language tag.
		/// </summary>
		private static int DecodeHeader(byte[] message, int offset, out SlpHeader value)
		{
			int encodedLength = 0;
			value = new SlpHeader();
			value.Version = message[offset];
			value.Function_ID = (SlpMessageType)message[offset + 1];
			encodedLength = 2 + DecodeUInt24(message, 2, out value.Length);
			UInt16 flags; encodedLength += DecodeUInt16(message, 5, out flags);
			value.Flags = (SlpHeaderFlag)flags;
			encodedLength += DecodeUInt24(message, 7, out value.NextExtensionOffset);
			encodedLength += DecodeUInt16(message, 10, out value.XID);
			encodedLength += DecodeString(message, 12, out value.LanguageTag);
			// A non-zero next-extension offset starts a chain. Each extension sits at offset plus
			// its start and names the next one by its own 24-bit offset, until an offset of 0 ends
			// the chain.
			if (value.NextExtensionOffset > 0)
			{
				List<SlpExtensionBlock> extensions = new List<SlpExtensionBlock>();
				UInt32 extensionStart = value.NextExtensionOffset;
				while (extensionStart > 0)
				{
					// Stops when the 5-byte extension header (a 16-bit ID and a 24-bit next
					// offset) would run past the array. The long arithmetic keeps the sum from
					// overflowing int.
					if ((long)offset + extensionStart + 5 > message.Length) break;
					SlpExtensionBlock extensionBlock = new SlpExtensionBlock();
					DecodeUInt16(message, (int)(offset + extensionStart), out extensionBlock.ExtensionID);
					DecodeUInt24(message, (int)(offset + extensionStart + 2), out extensionBlock.NextExtensionOffset);
					// Each next offset must be larger than the current one, so the walk only moves
					// forward. A chain that points back on itself ends instead of looping forever.
					if (extensionBlock.NextExtensionOffset != 0 && extensionBlock.NextExtensionOffset <= extensionStart) break;
					// The last extension's data runs to the header's Length, so a start beyond
					// that Length ends the walk.
					if (extensionBlock.NextExtensionOffset == 0 && value.Length < extensionStart) break;
					// Example: a start of 40 with a next offset of 60 gives 20 bytes. A last
					// extension at 60 in a message whose Length is 80 also gives 20.
					UInt32 extensionDataLength =
					(extensionBlock.NextExtensionOffset == 0) ? (value.Length - extensionStart) :
					(extensionBlock.NextExtensionOffset - extensionStart);
					// A malformed chain ends quietly: the extensions read so far are kept and no
					// exception is raised.
					if ((long)offset + extensionStart + 5 + extensionDataLength > message.Length) break;
					extensionBlock.ExtensionData = new byte[extensionDataLength];
					Array.Copy(message, offset + extensionStart + 5, extensionBlock.ExtensionData, 0, (long)extensionDataLength);
					extensions.Add(extensionBlock);
					extensionStart = extensionBlock.NextExtensionOffset;
				}
				// ExtensionData is assigned only when the header announced at least one extension.
				// It may be an empty array if the first one failed a check.
				value.ExtensionData = extensions.ToArray();
			}
			return encodedLength;
		}
		/// <summary>
		/// Writes version 2 whatever Version holds. Length is written as given and is overwritten
		/// afterwards by SetMessageLength.
		/// </summary>
		private static int EncodeHeader(ref byte[] message, int offset, SlpHeader value)
		{
			int encodedLength = 0;
			value.Version = SUPPORTED_VERSION;
			message[offset + encodedLength++] = value.Version;
			message[offset + encodedLength++] = (byte)value.Function_ID;
			encodedLength += EncodeUInt24(ref message, offset + encodedLength, value.Length);
			encodedLength += EncodeUInt16(ref message, offset + encodedLength, (ushort)value.Flags);
			encodedLength += EncodeUInt24(ref message, offset + encodedLength, value.NextExtensionOffset);
			encodedLength += EncodeUInt16(ref message, offset + encodedLength, value.XID);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.LanguageTag);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Service Request message
		/// </summary>
		public static int DecodeServiceRequest(byte[] message, int offset, out SlpServiceRequest value)
		{
			int encodedLength = 0;
			value = new SlpServiceRequest();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			encodedLength += DecodeString(message, offset + encodedLength, out value.PreviousResponseList);
			encodedLength += DecodeString(message, offset + encodedLength, out value.ServiceType);
			encodedLength += DecodeString(message, offset + encodedLength, out value.ScopeList);
			encodedLength += DecodeString(message, offset + encodedLength, out value.Predicate);
			encodedLength += DecodeString(message, offset + encodedLength, out value.SLP_SPI);
			return encodedLength;
		}
		public static int EncodeServiceRequest(ref byte[] message, int offset, SlpServiceRequest value)
		{
			int encodedLength = 0;
			// Stamping Function_ID here means the caller does not set the message type.
			value.Header.Function_ID = SlpMessageType.SrvRqst;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.PreviousResponseList);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.ServiceType);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.ScopeList);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.Predicate);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.SLP_SPI);
			// The total length is patched only after every field is written, because it is the sum
			// of every count returned from offset onward.
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Service Reply message
		/// </summary>
		public static int DecodeServiceReply(byte[] message, int offset, out SlpServiceReply value)
		{
			int encodedLength = 0;
			value = new SlpServiceReply();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			// The reply body is a 16-bit error code, a 16-bit URL entry count, then the entries.
			// The error code is cast to SlpError without a range check, so unknown codes are kept
			// as raw numbers.
			UInt16 errorCode; encodedLength += DecodeUInt16(message, offset + encodedLength, out errorCode);
			value.ErrorCode = (SlpError)errorCode;
			UInt16 urlEntryCount;
			encodedLength += DecodeUInt16(message, offset + encodedLength, out urlEntryCount);
			// With a zero count, this method does not allocate UrlEntries.
			if (urlEntryCount > 0)
			{
				value.UrlEntries = new SlpUrlEntry[urlEntryCount];
				for (int i = 0; i < value.UrlEntries.Length; i++)
				{
					// Each entry's size depends on its URL and authentication blocks, so entries
					// must be read in sequence using the running count.
					encodedLength += DecodeUrlEntry(message, offset + encodedLength, out value.UrlEntries[i]);
				}
			}
			return encodedLength;
		}
		public static int EncodeServiceReply(ref byte[] message, int offset, SlpServiceReply value)
		{
			int encodedLength = 0;
			value.Header.Function_ID = SlpMessageType.SrvRply;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeUInt16(ref message, offset + encodedLength, (ushort)value.ErrorCode);
			// The count goes before the entries. A null array writes 0 and no entries.
			encodedLength += EncodeUInt16(ref message, offset + encodedLength, value.UrlEntries != null ? (ushort)Math.Min(value.UrlEntries.Length, 65535) : (ushort)0);
			if (value.UrlEntries != null)
			{
				for (int i = 0; i < value.UrlEntries.Length; i++)
				{
					encodedLength += EncodeUrlEntry(ref message, offset + encodedLength, value.UrlEntries[i]);
				}
			}
			// The length covers the header, error code, count and every URL entry written above.
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Attribute Request message
		/// </summary>
		public static int DecodeAttributeRequest(byte[] message, int offset, out SlpAttributeRequest value)
		{
			int encodedLength = 0;
			value = new SlpAttributeRequest();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			// Wire order is previous responder list, URL, scope list, tag list, then SPI string.
			// EncodeAttributeRequest writes them in the same order.
			encodedLength += DecodeString(message, offset + encodedLength, out value.PreviousResponseList);
			encodedLength += DecodeString(message, offset + encodedLength, out value.Url);
			encodedLength += DecodeString(message, offset + encodedLength, out value.ScopeList);
			encodedLength += DecodeString(message, offset + encodedLength, out value.TagList);
			encodedLength += DecodeString(message, offset + encodedLength, out value.SLP_SPI);
			return encodedLength;
		}
		public static int EncodeAttributeRequest(ref byte[] message, int offset, SlpAttributeRequest value)
		{
			int encodedLength = 0;
			value.Header.Function_ID = SlpMessageType.AttrRqst;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.PreviousResponseList);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.Url);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.ScopeList);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.TagList);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.SLP_SPI);
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Attribute Reply message
		/// </summary>
		public static int DecodeAttributeReply(byte[] message, int offset, out SlpAttributeReply value)
		{
			int encodedLength = 0;
			value = new SlpAttributeReply();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			UInt16 errorCode; encodedLength += DecodeUInt16(message, offset + encodedLength, out errorCode);
			value.ErrorCode = (SlpError)errorCode;
			// The attribute list is followed by its own authentication blocks, which start with a
			// one-byte count.
			encodedLength += DecodeString(message, offset + encodedLength, out value.AttributeList);
			encodedLength += DecodeAuthenticationBlocks(message, offset + encodedLength, out value.AttributeAuthenticationBlocks);
			return encodedLength;
		}
		public static int EncodeAttributeReply(ref byte[] message, int offset, SlpAttributeReply value)
		{
			int encodedLength = 0;
			value.Header.Function_ID = SlpMessageType.AttrRply;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeUInt16(ref message, offset + encodedLength, (ushort)value.ErrorCode);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.AttributeList);
			// A null AttributeAuthenticationBlocks array is written as a single zero count byte.
			encodedLength += EncodeAuthenticationBlocks(ref message, offset + encodedLength, value.AttributeAuthenticationBlocks);
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Service Type Request message
		/// </summary>
		public static int DecodeServiceTypeRequest(byte[] message, int offset, out SlpServiceTypeRequest value)
		{
			int encodedLength = 0;
			value = new SlpServiceTypeRequest();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			encodedLength += DecodeString(message, offset + encodedLength, out value.PreviousResponseList);
			UInt16 atFrFlag;
			// Reads the next 16 bits without advancing the cursor. This lets the code tell the
			// 0xFFFF marker apart from an ordinary string length.
			DecodeUInt16(message, offset + encodedLength, out atFrFlag);
			// For 0xFFFF, only those two bytes are skipped and NamingAuthority stays null. Any
			// other value is read as a normal length-prefixed string, including 0, which also
			// yields null.
			if (atFrFlag != 0xFFFF) encodedLength += DecodeString(message, offset + encodedLength, out value.NamingAuthority);
			else encodedLength += 2;
			encodedLength += DecodeString(message, offset + encodedLength, out value.ScopeList);
			return encodedLength;
		}
		public static int EncodeServiceTypeRequest(ref byte[] message, int offset, SlpServiceTypeRequest value)
		{
			int encodedLength = 0;
			value.Header.Function_ID = SlpMessageType.SrvTypeRqst;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.PreviousResponseList);
			// A null or empty naming authority is written as the 0xFFFF marker, which
			// DecodeServiceTypeRequest maps back to null.
			if (value.NamingAuthority == null || value.NamingAuthority.Length == 0)
				encodedLength += EncodeUInt16(ref message, offset + encodedLength, 0xFFFF);
			else
				encodedLength += EncodeString(ref message, offset + encodedLength, value.NamingAuthority);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.ScopeList);
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Service Type Reply message
		/// </summary>
		public static int DecodeServiceTypeReply(byte[] message, int offset, out SlpServiceTypeReply value)
		{
			int encodedLength = 0;
			value = new SlpServiceTypeReply();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			UInt16 errorCode; encodedLength += DecodeUInt16(message, offset + encodedLength, out errorCode);
			value.ErrorCode = (SlpError)errorCode;
			// The body is just the error code and one string that holds the service type list.
			encodedLength += DecodeString(message, offset + encodedLength, out value.ServiceTypeList);
			return encodedLength;
		}
		public static int EncodeServiceTypeReply(ref byte[] message, int offset, SlpServiceTypeReply value)
		{
			int encodedLength = 0;
			value.Header.Function_ID = SlpMessageType.SrvTypeRply;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeUInt16(ref message, offset + encodedLength, (ushort)value.ErrorCode);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.ServiceTypeList);
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Service Registration message
		/// </summary>
		public static int DecodeServiceRegistration(byte[] message, int offset, out SlpServiceRegistration value)
		{
			int encodedLength = 0;
			value = new SlpServiceRegistration();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			// The URL entry comes before the service type, scope and attribute strings. Its nested
			// authentication blocks are separate from the attribute authentication blocks at the
			// end.
			encodedLength += DecodeUrlEntry(message, offset + encodedLength, out value.UrlEntry);
			encodedLength += DecodeString(message, offset + encodedLength, out value.ServiceType);
			encodedLength += DecodeString(message, offset + encodedLength, out value.ScopeList);
			encodedLength += DecodeString(message, offset + encodedLength, out value.AttributeList);
			encodedLength += DecodeAuthenticationBlocks(message, offset + encodedLength, out value.AttributeAuthenticationBlocks);
			return encodedLength;
		}
		public static int EncodeServiceRegistration(ref byte[] message, int offset, SlpServiceRegistration value)
		{
			int encodedLength = 0;
			value.Header.Function_ID = SlpMessageType.SrvReg;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeUrlEntry(ref message, offset + encodedLength, value.UrlEntry);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.ServiceType);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.ScopeList);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.AttributeList);
			// The attribute authentication blocks come last, so their count byte directly follows
			// the attribute list string.
			encodedLength += EncodeAuthenticationBlocks(ref message, offset + encodedLength, value.AttributeAuthenticationBlocks);
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Service Deregistration message
		/// </summary>
		public static int DecodeServiceDeregistration(byte[] message, int offset, out SlpServiceDeregistration value)
		{
			int encodedLength = 0;
			value = new SlpServiceDeregistration();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			// Here the scope list comes before the URL entry, the reverse of a registration, so
			// the two layouts cannot be read with each other's decoder.
			encodedLength += DecodeString(message, offset + encodedLength, out value.ScopeList);
			encodedLength += DecodeUrlEntry(message, offset + encodedLength, out value.UrlEntry);
			encodedLength += DecodeString(message, offset + encodedLength, out value.TagList);
			return encodedLength;
		}
		public static int EncodeServiceDeregistration(ref byte[] message, int offset, SlpServiceDeregistration value)
		{
			int encodedLength = 0;
			value.Header.Function_ID = SlpMessageType.SrvDeReg;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.ScopeList);
			encodedLength += EncodeUrlEntry(ref message, offset + encodedLength, value.UrlEntry);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.TagList);
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Service Acknowledgment message
		/// </summary>
		public static int DecodeServiceAcknowledgment(byte[] message, int offset, out SlpServiceAcknowledgment value)
		{
			int encodedLength = 0;
			value = new SlpServiceAcknowledgment();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			// An acknowledgment carries only the header and a 16-bit error code.
			UInt16 errorCode; encodedLength += DecodeUInt16(message, offset + encodedLength, out errorCode);
			value.ErrorCode = (SlpError)errorCode;
			return encodedLength;
		}
		public static int EncodeServiceAcknowledgment(ref byte[] message, int offset, SlpServiceAcknowledgment value)
		{
			int encodedLength = 0;
			value.Header.Function_ID = SlpMessageType.SrvAck;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeUInt16(ref message, offset + encodedLength, (ushort)value.ErrorCode);
			// The total is the header's size plus 2 bytes for the error code.
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Directory Agent Advertisement message
		/// </summary>
		public static int DecodeDirectoryAgentAdvertisement(byte[] message, int offset, out SlpDirectoryAgentAdvertisement value)
		{
			int encodedLength = 0;
			value = new SlpDirectoryAgentAdvertisement();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			UInt16 errorCode; encodedLength += DecodeUInt16(message, offset + encodedLength, out errorCode);
			value.ErrorCode = (SlpError)errorCode;
			// The stateless boot time is read as a raw 32-bit unsigned value between the error
			// code and the URL.
			encodedLength += DecodeUInt32(message, offset + encodedLength, out value.StatelessBootTime);
			encodedLength += DecodeString(message, offset + encodedLength, out value.Url);
			encodedLength += DecodeString(message, offset + encodedLength, out value.ScopeList);
			encodedLength += DecodeString(message, offset + encodedLength, out value.AttributeList);
			encodedLength += DecodeString(message, offset + encodedLength, out value.SLP_SPI);
			// The authentication blocks close the advertisement, after the separate SPI string.
			encodedLength += DecodeAuthenticationBlocks(message, offset + encodedLength, out value.AuthenticationBlocks);
			return encodedLength;
		}
		public static int EncodeDirectoryAgentAdvertisement(ref byte[] message, int offset, SlpDirectoryAgentAdvertisement value)
		{
			int encodedLength = 0;
			value.Header.Function_ID = SlpMessageType.DAAdvert;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeUInt16(ref message, offset + encodedLength, (ushort)value.ErrorCode);
			encodedLength += EncodeUInt32(ref message, offset + encodedLength, value.StatelessBootTime);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.Url);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.ScopeList);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.AttributeList);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.SLP_SPI);
			encodedLength += EncodeAuthenticationBlocks(ref message, offset + encodedLength, value.AuthenticationBlocks);
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}

		/// <summary>
		/// Encodes and decodes the functional part of the Service Agent Advertisement message
		/// </summary>
		public static int DecodeServiceAgentAdvertisement(byte[] message, int offset, out SlpServiceAgentAdvertisement value)
		{
			int encodedLength = 0;
			value = new SlpServiceAgentAdvertisement();
			encodedLength += DecodeHeader(message, offset + encodedLength, out value.Header);
			// Unlike the DA advertisement, there is no error code, boot time or SPI string; the
			// URL follows the header directly.
			encodedLength += DecodeString(message, offset + encodedLength, out value.Url);
			encodedLength += DecodeString(message, offset + encodedLength, out value.ScopeList);
			encodedLength += DecodeString(message, offset + encodedLength, out value.AttributeList);
			encodedLength += DecodeAuthenticationBlocks(message, offset + encodedLength, out value.AuthenticationBlocks);
			return encodedLength;
		}
		public static int EncodeServiceAgentAdvertisement(ref byte[] message, int offset, SlpServiceAgentAdvertisement value)
		{
			int encodedLength = 0;
			value.Header.Function_ID = SlpMessageType.SAAdvert;
			encodedLength += EncodeHeader(ref message, offset + encodedLength, value.Header);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.Url);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.ScopeList);
			encodedLength += EncodeString(ref message, offset + encodedLength, value.AttributeList);
			encodedLength += EncodeAuthenticationBlocks(ref message, offset + encodedLength, value.AuthenticationBlocks);
			// As in the other encoders, the length is patched only after the authentication blocks
			// are written.
			SetMessageLength(ref message, offset, (uint)encodedLength);
			return encodedLength;
		}
	}
}
#pragma warning restore 1591

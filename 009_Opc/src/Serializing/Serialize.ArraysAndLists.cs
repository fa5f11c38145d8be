/*
 * Reads and writes the binary form of length-prefixed arrays and lists, XmlElement values and
 * chained DiagnosticInfo structures. An array is an Int32 count followed by each element, encoded
 * or decoded through Serialize.Encode/Decode for the given NodeIds type. A count of -1 stands for
 * a null array, and any negative count decodes to null. Byte-buffer overloads advance a ref
 * offset, and stream overloads advance the stream position. The DiagnosticInfo buffer overloads
 * wrap the rest of the buffer in a MemoryStream, delegate to the stream versions, then add the
 * consumed length to offset.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.ServiceModel;
using Opc.Types;

namespace Opc.Serializing
{
    public partial class Serialize
    {

        #region Decode list
        /// <summary>
        /// Returns null, without reading anything, for a null or zero-length buffer. Otherwise it
        /// reads the count and then decodes that many elements, each call to Decode moving offset
        /// forward.
        /// </summary>
        public static List<TYPE> DecodeList<TYPE>(NodeIds objtype, byte[] buffer, ref int offset)
        {
            if (buffer == null || buffer.Length == 0) return null;

            int count = Serialize.DecodeInt32(buffer, ref offset);
            // A negative count yields null, while a count of 0 yields an empty list, so null and
            // empty stay distinct after a round trip.
            if (count < 0) return null;

            // never reserve more slots than there are bytes left to decode.
            int remaining = Math.Max(buffer.Length - offset, 0);
            // Example: count 1000, a 64-byte buffer and offset 4 reserve 60 slots. The list still
            // grows if more elements decode. Math.Max keeps the capacity at zero when offset is
            // already past the end, since a negative capacity would throw.
            List<TYPE> array = new List<TYPE>(Math.Min(count, remaining));

            for (int ii = 0; ii < count; ii++)
            {
                // The cast throws InvalidCastException if Decode returns an object that is not a
                // TYPE.
                array.Add((TYPE)Serialize.Decode(objtype, buffer, ref offset));
            }

            return array;
        }
        #endregion

        #region Decode Array
        /// <summary>
        /// The stream counterpart of DecodeList. It returns null for a negative count and an empty
        /// array for a count of 0.
        /// </summary>
        public static TYPE[] DecodeArray<TYPE>(NodeIds objtype, System.IO.Stream stream)
        {
            // determine the length of the array.
            int count = Serialize.DecodeInt32(stream);

            if (count < 0) return null;

            // reserve space only for as many elements as the stream can still hold.
            int capacity = 0;

            // Length is only available on seekable streams, so for other streams the capacity
            // stays 0 and the list grows on demand.
            if (stream.CanSeek)
            {
                // Example: count 500, Length 100 and Position 40 give a capacity of 60.
                capacity = (int)Math.Min((long)count, Math.Max(stream.Length - stream.Position, 0L));
            }

            List<TYPE> array = new List<TYPE>(capacity);

            for (int ii = 0; ii < count; ii++)
            {
                array.Add((TYPE)Serialize.Decode(objtype, stream));
            }

            return array.ToArray();
        }
        #endregion

        #region Encode Array
        /// <summary>
        /// A null array is written as -1 so the decoders return null. Otherwise the length is
        /// written, then the elements in index order. The buffer must have room for all of them.
        /// </summary>
        public static void EncodeArray<TYPE>(NodeIds objtype, TYPE[] array, byte[] buffer, ref int offset)
        {
            if (array == null)
            {
                EncodeInt32(-1, buffer, ref offset);
                return;
            }

            EncodeInt32(array.Length, buffer, ref offset);

            for (int ii = 0; ii < array.Length; ii++)
            {
                Serialize.Encode(objtype, array[ii], buffer, ref offset);
            }
        }

        public static void EncodeArray<TYPE>(NodeIds objtype, TYPE[] array, System.IO.Stream stream)
        {
            if (array == null)
            {
                EncodeInt32(-1, stream);
                return;
            }

            EncodeInt32(array.Length, stream);

            for (int ii = 0; ii < array.Length; ii++)
            {
                Serialize.Encode(objtype, array[ii], stream);
            }
        }

        /// <summary>
        /// Used for untyped arrays. GetValue with a single index needs a one-dimensional array.
        /// </summary>
        public static void EncodeArray(NodeIds objtype, System.Array array, byte[] buffer, ref int offset)
        {
            if (array == null)
            {
                EncodeInt32(-1, buffer, ref offset);
                return;
            }

            EncodeInt32(array.Length, buffer, ref offset);

            for (int ii = 0; ii < array.Length; ii++)
            {
                Serialize.Encode(objtype, array.GetValue(ii), buffer, ref offset);
            }
        }

        public static void EncodeArray(NodeIds objtype, System.Array array, System.IO.Stream stream)
        {
            if (array == null)
            {
                EncodeInt32(-1, stream);
                return;
            }

            EncodeInt32(array.Length, stream);

            for (int ii = 0; ii < array.Length; ii++)
            {
                Serialize.Encode(objtype, array.GetValue(ii), stream);
            }
        }
               


        #endregion

        #region XmlElement
        public static void EncodeXmlElement(Opc.Types.XmlElement obj, byte[] buffer, ref int offset)
        {           
            // A null element is replaced by a new default XmlElement, so null and a default
            // element encode to the same bytes.
            if (obj == null)
            {
                obj = new Opc.Types.XmlElement();
            }

            EncodeString(obj.Value, buffer, ref offset);
        }

        public static Opc.Types.XmlElement DecodeXmlElement(byte[] buffer, ref int offset)
        {
            // Always returns a new, non-null XmlElement, whatever string was decoded.
            Opc.Types.XmlElement obj = new Opc.Types.XmlElement();

            obj.Value = DecodeString(buffer, ref offset);

            return obj;
        }

        public static void EncodeXmlElement(Opc.Types.XmlElement obj, System.IO.Stream stream)
        {
            if (obj == null)
            {
                obj = new Opc.Types.XmlElement();
            }

            EncodeString(obj.Value, stream);
        }

        public static Opc.Types.XmlElement DecodeXmlElement(System.IO.Stream stream)
        {
            Opc.Types.XmlElement obj = new Opc.Types.XmlElement();

            obj.Value = DecodeString(stream);

            return obj;
        }
        #endregion

        #region DiagnosticInfo
        
        public static void EncodeDiagnosticInfo(Opc.Types.DiagnosticInfo obj, byte[] buffer, ref int offset)
        {
            // The writable view starts at offset and is not expandable, so Position afterwards
            // equals the bytes written. Example: offset 10 and 9 bytes written leave offset at 19.
            // Running past the buffer end throws.
            System.IO.MemoryStream ostrm = new System.IO.MemoryStream(buffer, offset, buffer.Length - offset, true);

            EncodeDiagnosticInfo(obj, ostrm);   

            offset += (int)ostrm.Position;         
        }

        public static void EncodeDiagnosticInfo(Opc.Types.DiagnosticInfo obj, System.IO.Stream stream)
        {
            if (obj == null)
            {
                // A null argument becomes a default instance with every flag false, so a single
                // zero mask byte is written.
                obj = new Opc.Types.DiagnosticInfo();
            }
            
            // The flags occupy distinct bits, so the sum equals a bitwise OR. Example: SymbolicId
            // and AdditionalInfo set give 0x01 + 0x10 = 0x11.
            long mask = (obj.SymbolicIdSpecified ? (long)0x01 : (long)0) +
                        (obj.NamespaceUriSpecified ? (long)0x02 : (long)0) +
                        (obj.LocalizedTextSpecified ? (long)0x04 : (long)0) +
                        (obj.LocaleSpecified ? (long)0x08 : (long)0) +
                        (obj.AdditionalInfoSpecified ? (long)0x10 : (long)0) +
                        (obj.InnerStatusCodeSpecified ? (long)0x20 : (long)0) +
                        (obj.InnerDiagnosticInfoSpecified ? (long)0x40 : (long)0) +
                        (obj.Reserved1 ? (long)0x80 : (long)0);
                        
            EncodeByte((byte)mask, stream);

            if (obj.SymbolicIdSpecified)
            {
                EncodeInt32(obj.SymbolicId, stream);
            }

            if (obj.NamespaceUriSpecified)
            {
                EncodeInt32(obj.NamespaceUri, stream);
            }

            // Locale (0x08) is written before LocalizedText (0x04), not in bit order.
            // DecodeDiagnosticInfoFields reads in the same order, and the two must stay in step.
            if (obj.LocaleSpecified)
            {
                EncodeInt32(obj.Locale, stream);
            }

            if (obj.LocalizedTextSpecified)
            {
                EncodeInt32(obj.LocalizedText, stream);
            }

            if (obj.AdditionalInfoSpecified)
            {
                EncodeString(obj.AdditionalInfo, stream);
            }

            if (obj.InnerStatusCodeSpecified)
            {
                EncodeInt32((int)obj.InnerStatusCode, stream);
            }

            if (obj.InnerDiagnosticInfoSpecified)
            {
                // If the flag is set but InnerDiagnosticInfo is null, the recursive call writes
                // one zero mask byte. The decoder reads that back as an inner level with no
                // fields.
                EncodeDiagnosticInfo(obj.InnerDiagnosticInfo, stream);
            }
        }

        public static Opc.Types.DiagnosticInfo DecodeDiagnosticInfo(byte[] buffer, ref int offset)
        {
            // A read-only view over the rest of the buffer; offset moves by exactly the bytes
            // consumed.
            System.IO.MemoryStream istrm = new System.IO.MemoryStream(buffer, offset, buffer.Length - offset, false);

            Opc.Types.DiagnosticInfo diag = DecodeDiagnosticInfo(istrm);

            offset += (int)istrm.Position;

            return diag;
        }

        public static Opc.Types.DiagnosticInfo DecodeDiagnosticInfo(System.IO.Stream stream)
        {
            // The chain is built iteratively rather than recursively. The root is kept for the
            // return value, and parent links each new level to the one before it.
            Opc.Types.DiagnosticInfo root = null;
            Opc.Types.DiagnosticInfo parent = null;
            bool hasInner = true;

            // decode the chain of inner diagnostic infos one level at a time.
            while (hasInner)
            {
                Opc.Types.DiagnosticInfo current = DecodeDiagnosticInfoFields(stream);

                if (parent == null)
                {
                    root = current;
                }
                else
                {
                    parent.InnerDiagnosticInfo = current;
                }

                parent = current;
                // The loop ends at the first level whose mask lacks bit 0x40.
                hasInner = current.InnerDiagnosticInfoSpecified;
            }

            return root;
        }

        /// <summary>
        /// Decodes one level's mask and fields but never its inner info. This leaves the stream at
        /// the next level's mask byte for the loop in DecodeDiagnosticInfo. Reserved1 is restored
        /// from bit 0x80 but reads no data.
        /// </summary>
        private static Opc.Types.DiagnosticInfo DecodeDiagnosticInfoFields(System.IO.Stream stream)
        {
            Opc.Types.DiagnosticInfo obj = new Opc.Types.DiagnosticInfo();

            long mask = 0;
            
            // extract mask.
            mask = DecodeByte(stream);
            
            obj.SymbolicIdSpecified = (mask & 0x01) > 0;
            obj.NamespaceUriSpecified = (mask & 0x02) > 0;
            obj.LocalizedTextSpecified = (mask & 0x04) > 0;
            obj.LocaleSpecified = (mask & 0x08) > 0;
            obj.AdditionalInfoSpecified = (mask & 0x10) > 0;
            obj.InnerStatusCodeSpecified = (mask & 0x20) > 0;
            obj.InnerDiagnosticInfoSpecified = (mask & 0x40) > 0;
            obj.Reserved1 = (mask & 0x80) > 0;

            if (obj.SymbolicIdSpecified)
            {
                obj.SymbolicId = DecodeInt32(stream);
            }

            if (obj.NamespaceUriSpecified)
            {
                obj.NamespaceUri = DecodeInt32(stream);
            }

            if (obj.LocaleSpecified)
            {
                obj.Locale = DecodeInt32(stream);
            }

            if (obj.LocalizedTextSpecified)
            {
                obj.LocalizedText = DecodeInt32(stream);
            }

            if (obj.AdditionalInfoSpecified)
            {
                obj.AdditionalInfo = DecodeString(stream);
            }

            if (obj.InnerStatusCodeSpecified)
            {
                // Any Int32 is accepted by the enum cast, even one that is not a named StatusCodes
                // member.
                obj.InnerStatusCode = (StatusCodes)DecodeInt32(stream);
            }

            return obj;
        }
        #endregion
    }
}

/*
 * Converts OPC structured values between .NET objects and a binary wire format, either on a Stream
 * or on a byte array plus a running offset. Each decoder reads fields in exactly the order its
 * encoder writes them, so paired methods must change together. Variable parts are announced by a
 * leading mask byte whose bits say which optional fields follow; absent fields are skipped on
 * write and left at their defaults on read. The byte-array overloads of NodeId, ExpandedNodeId,
 * ExtensionObject and DataValue wrap the buffer in a MemoryStream and advance the offset by the
 * bytes consumed. Variant, DataValue and ExtensionObject call each other recursively.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Opc.Types;
using Opc;
using Opc.Serializing;

namespace Opc.Serializing
{
    /// <summary>
    /// Contains static methods that provide common serialization functions.
    /// </summary>
    public partial class Serialize
    {
        /// <summary>
        /// Decodes the variant from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        public static Variant DecodeVariant(Stream stream)
        {
            // Variants can nest inside Variant arrays and DataValues, so each nesting level
            // recurses; this throws InsufficientExecutionStackException before deep, hostile
            // nesting can overflow the stack.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            // The mask byte packs the type code into its low six bits (0x3F) and uses the top bit
            // (0x80) to flag an array; the 0x40 bit is not examined here.
            var encodingMask = (ulong)DecodeByte(stream);
            var builtInType = (BuiltInType)(byte)(int)(encodingMask & 0x3F);
            var hasArrayDimensions = (encodingMask & 0x80) != 0;
            // Stays null for the Null type and for an array whose encoded length is negative, so
            // both reach the Variant constructor with no value.
            object value = null;

            if (hasArrayDimensions)
            {
                // An array is a signed Int32 element count followed by the elements; a negative
                // count yields no array and no elements are read.
                var length = DecodeInt32(stream);

                // A zero-length array is still created, just empty; a type code of zero with the
                // array flag reads the count but builds nothing.
                if (length > -1 && (byte)builtInType > 0)
                {
                    // Each element takes at least one byte, so a count larger than the remaining
                    // bytes cannot be honest and is refused before any memory is allocated for it.
                    CheckArrayLength(stream, length, 1);

                    switch (builtInType)
                    {
                        case BuiltInType.Boolean:
                            {
                                // Every array case follows this pattern: allocate an array of the
                                // matching CLR element type, then decode the elements one after
                                // another in stream order, so element ii's bytes always follow
                                // element ii-1's.
                                value = Array.CreateInstance(typeof(bool), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeBoolean(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.Byte:
                            {
                                value = Array.CreateInstance(typeof(byte), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeByte(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.ByteString:
                            {
                                value = Array.CreateInstance(typeof(ByteString), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeByteString(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.DataValue:
                            {
                                value = Array.CreateInstance(typeof(DataValue), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeDataValue(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.DateTime:
                            {
                                value = Array.CreateInstance(typeof(DateTime), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeDateTime(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.DiagnosticInfo:
                            {
                                value = Array.CreateInstance(typeof(DiagnosticInfo), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeDiagnosticInfo(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.Double:
                            {
                                value = Array.CreateInstance(typeof(double), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeDouble(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.Enumeration:
                            {
                                value = Array.CreateInstance(typeof(Enum), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue((Enum)Convert.ChangeType((int)DecodeInt32(stream), typeof(Enum)), ii);
                                }
                            }
                            break;
                        case BuiltInType.ExpandedNodeId:
                            {
                                value = Array.CreateInstance(typeof(ExpandedNodeId), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeExpandedNodeId(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.ExtensionObject:
                            {
                                value = Array.CreateInstance(typeof(ExtensionObject), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeExtensionObject(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.Float:
                            {
                                value = Array.CreateInstance(typeof(float), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeSingle(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.Guid:
                            {
                                value = Array.CreateInstance(typeof(Guid), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeGuid(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.Int16:
                            {
                                value = Array.CreateInstance(typeof(short), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeInt16(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.Int32:
                            {
                                value = Array.CreateInstance(typeof(int), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeInt32(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.Int64:
                            {
                                value = Array.CreateInstance(typeof(long), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeInt64(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.LocalizedText:
                            {
                                value = Array.CreateInstance(typeof(LocalizedText), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeLocalizedText(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.NodeId:
                            {
                                value = Array.CreateInstance(typeof(NodeId), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeNodeId(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.QualifiedName:
                            {
                                value = Array.CreateInstance(typeof(QualifiedName), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeQualifiedName(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.SByte:
                            {
                                value = Array.CreateInstance(typeof(sbyte), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeSByte(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.StatusCode:
                            {
                                // Status codes travel as Int32 and are reinterpreted through uint,
                                // keeping all 32 bits; a wire value of -2147483648 becomes
                                // 0x80000000.
                                value = Array.CreateInstance(typeof(StatusCodes), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue((StatusCodes)(uint)DecodeInt32(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.String:
                            {
                                value = Array.CreateInstance(typeof(string), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeString(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.UInt16:
                            {
                                value = Array.CreateInstance(typeof(ushort), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeUInt16(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.UInt32:
                            {
                                value = Array.CreateInstance(typeof(uint), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeUInt32(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.UInt64:
                            {
                                value = Array.CreateInstance(typeof(ulong), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeUInt64(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.Variant:
                            {
                                // Each element of a Variant array carries its own mask byte and is
                                // decoded by a recursive call, so elements may differ in type and
                                // may themselves be arrays.
                                value = Array.CreateInstance(typeof(Variant), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeVariant(stream), ii);
                                }
                            }
                            break;
                        case BuiltInType.XmlElement:
                            {
                                value = Array.CreateInstance(typeof(XmlElement), length);

                                for (int ii = 0; ii < length; ii++)
                                {
                                    ((Array)value).SetValue(DecodeXmlElement(stream), ii);
                                }
                            }
                            break;
                        default:
                            {
                                // Reached only after the element count has been consumed, so the
                                // stream is left part-way through the value when this exception is
                                // thrown.
                                throw new Exception("I can't decode this variant type: " + builtInType.ToString());
                            }
                    }
                }
            }
            else
            {
                // Without the array flag exactly one value of the given type follows the mask
                // byte.
                switch (builtInType)
                {
                    case BuiltInType.Boolean:
                        {
                            value = DecodeBoolean(stream);
                            break;
                        }
                    case BuiltInType.Byte:
                        {
                            value = DecodeByte(stream);
                            break;
                        }
                    case BuiltInType.ByteString:
                        {
                            value = DecodeByteString(stream);
                            break;
                        }
                    case BuiltInType.DataValue:
                        {
                            value = DecodeDataValue(stream);
                            break;
                        }
                    case BuiltInType.DateTime:
                        {
                            value = DecodeDateTime(stream);
                            break;
                        }
                    case BuiltInType.DiagnosticInfo:
                        {
                            value = DecodeDiagnosticInfo(stream);
                            break;
                        }
                    case BuiltInType.Double:
                        {
                            value = DecodeDouble(stream);
                            break;
                        }
                    case BuiltInType.Enumeration:
                        {
                            value = (Enum)Convert.ChangeType((int)DecodeInt32(stream), typeof(Enum));
                            break;
                        }
                    case BuiltInType.ExpandedNodeId:
                        {
                            value = DecodeExpandedNodeId(stream);
                            break;
                        }
                    case BuiltInType.ExtensionObject:
                        {
                            value = DecodeExtensionObject(stream);
                            break;
                        }
                    case BuiltInType.Float:
                        {
                            value = DecodeSingle(stream);
                            break;
                        }
                    case BuiltInType.Guid:
                        {
                            value = DecodeGuid(stream);
                            break;
                        }
                    case BuiltInType.Int16:
                        {
                            value = DecodeInt16(stream);
                            break;
                        }
                    case BuiltInType.Int32:
                        {
                            value = DecodeInt32(stream);
                            break;
                        }
                    case BuiltInType.Int64:
                        {
                            value = DecodeInt64(stream);
                            break;
                        }
                    case BuiltInType.LocalizedText:
                        {
                            value = DecodeLocalizedText(stream);
                            break;
                        }
                    case BuiltInType.NodeId:
                        {
                            value = DecodeNodeId(stream);
                            break;
                        }
                    case BuiltInType.QualifiedName:
                        {
                            value = DecodeQualifiedName(stream);
                            break;
                        }
                    case BuiltInType.SByte:
                        {
                            value = DecodeSByte(stream);
                            break;
                        }
                    case BuiltInType.StatusCode:
                        {
                            // Same bit-preserving Int32-to-status conversion as the array case.
                            value = (StatusCodes)(uint)DecodeInt32(stream);
                            break;
                        }
                    case BuiltInType.String:
                        {
                            value = DecodeString(stream);
                            break;
                        }
                    case BuiltInType.UInt16:
                        {
                            value = DecodeUInt16(stream);
                            break;
                        }
                    case BuiltInType.UInt32:
                        {
                            value = DecodeUInt32(stream);
                            break;
                        }
                    case BuiltInType.UInt64:
                        {
                            value = DecodeUInt64(stream);
                            break;
                        }
                    case BuiltInType.Variant:
                        {
                            // A scalar Variant holding a Variant is decoded recursively; the depth
                            // guard at the top of the method limits how deep this can go.
                            value = DecodeVariant(stream);
                            break;
                        }
                    case BuiltInType.XmlElement:
                        {
                            value = DecodeXmlElement(stream);
                            break;
                        }
                    // Null carries no payload, so nothing beyond the mask byte is consumed and the
                    // Variant holds a null value.
                    case BuiltInType.Null:
                        {
                            break;
                        }
                    default:
                        {
                            // Unknown type codes fail after only the mask byte has been read.
                            throw new Exception("I can't decode this variant type: " + builtInType.ToString());
                        }
                }
            }

            // Built before the dimensions are read because whether dimensions follow is decided by
            // the Variant's own ArrayDimensionsSpecified property.
            var variant = new Variant(value, builtInType);

            if (variant.ArrayDimensionsSpecified)
            {
                // Dimensions are an Int32 count followed by that many Int32 lengths, after the
                // array data.
                var numDimensions = DecodeInt32(stream);

                // A negative count skips allocation, and the loop below then runs zero times, so
                // ArrayDimensions is left as the constructor set it.
                if (numDimensions > -1)
                {
                    // Each dimension is a four-byte Int32, so with 12 bytes left at most 3
                    // dimensions pass this check.
                    CheckArrayLength(stream, numDimensions, 4);
                    variant.ArrayDimensions = new int[numDimensions];
                }

                for (int ii = 0; ii < numDimensions; ii++)
                {
                    variant.ArrayDimensions[ii] = DecodeInt32(stream);
                }
            }

            return variant;
        }
        
        /// <summary>
        /// Encodes the extension object into a byte buffer.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        public static void EncodeExtensionObject(ExtensionObject obj, byte[] buffer, ref int offset)
        {
            // The MemoryStream covers only the unused tail of the buffer and cannot grow, so
            // encoding more than fits throws instead of reallocating; its Position starts at zero
            // relative to offset.
            var stream = new MemoryStream(buffer, offset, buffer.Length - offset, true);

            EncodeExtensionObject(obj, stream);
            // Position counts bytes written from the original offset, so adding it moves the
            // caller's offset just past the encoded object.
            offset += (int)stream.Position;
        }

        /// <summary>
        /// Encodes the extension object into a stream.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="stream">The stream.</param>
        public static void EncodeExtensionObject(ExtensionObject obj, Stream stream)
        {
            if (obj == null)
            {
                // A null argument is written as an empty extension object: its type id plus a mask
                // with no body bit.
                obj = new ExtensionObject((IOpcObject)null);
            }
                        
            // The type id always comes first so a decoder can choose how to read the body.
            EncodeExpandedNodeId(obj.TypeId, stream);
            
            var hasBinaryBody = true;
            // Only binary bodies are produced here; the XML bit in the mask is always written as
            // zero.
            var hasXmlBody = false;
            
            // check if there is anything to encode.
            if (obj.GetObject() == null)
            {
                // Without an inner object only the type id and a zero mask byte are written.
                hasBinaryBody = false;
            }

            // Bit 0 marks a binary body and bit 1 an XML body; with a body present the byte is
            // 0x01.
            EncodeByte((byte)((hasBinaryBody ? 0x1 : 0x0) + ((hasXmlBody ? 0x1 : 0x0) << 1)), stream);
            
            // encode the contents as a byte string.
            if (hasBinaryBody)
            {
                // Remembered so the Int32 placeholder written next can be overwritten once the
                // body size is known, which requires a seekable stream.
                int start = (int)stream.Position;
                
                // leave room for length.
                EncodeInt32(-1, stream);
                
                // encode actual contents.
                obj.Encode((Stream)stream);

                // The body's end, used both to compute its length and to restore the write
                // position afterwards.
                int end = (int)stream.Position;

                // backfill length.
                stream.Position = start;
                // The length excludes the four placeholder bytes: with start 10 and a 20-byte
                // body, end is 34 and 34 - 10 - 4 = 20 is written.
                EncodeInt32(end-start-4, stream);
                
                // rewrite the end.
                stream.Position = end;
            }
        }
        
        /// <summary>
        /// Decodes the extension object from a byte buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static ExtensionObject DecodeExtensionObject(byte[] buffer, ref int offset)
        {
            // A read-only view of the buffer from offset onward; the offset is advanced afterwards
            // by what the stream reports as read.
            var stream = new MemoryStream(buffer, offset, buffer.Length - offset, false);
            var value = DecodeExtensionObject(stream);
            offset += (int)stream.Position;
            return value;
        }

        /// <summary>
        /// Decodes the extension object from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        public static ExtensionObject DecodeExtensionObject(Stream stream)
        {
            // Decoding mirrors EncodeExtensionObject: type id, mask byte, then an optional
            // length-prefixed body.
            var typeId = DecodeExpandedNodeId(stream);
            // Only the binary-body bit is tested; a mask announcing only an XML body is treated as
            // having no body.
            var hasBody = (DecodeByte(stream) & 0x1) != 0;
            var obj = (IOpcObject)null;

            // decode body.
            if (hasBody)
            {
                // The type id's numeric part selects which registered decoder handles the body.
                var typeIdNumber = (NodeIds)(uint)typeId.Numeric;
                var length = -1;
                
                // the typeid in serialized data can be wacked.
                if (typeIdNumber == NodeIds.ByteString || typeId.Namespace != 0 || typeIdNumber == NodeIds.ExtensionObject)
                {
                    // For these ids, or any id outside namespace 0, the body is kept as a raw
                    // length-prefixed ByteString paired with the type id instead of being decoded
                    // into an object.
                    var buffer = DecodeByteString(stream);
                    return new ExtensionObject(buffer, typeId);
                }

                // The declared body length is only used by the fallback below; on success the
                // stream is left wherever the decoder stopped.
                length = DecodeInt32(stream);
                
                // Remembered so the fallback can rewind to the first body byte.
                int start=(int)stream.Position;

                try
                {
                    // A body tagged with the Argument XML encoding id is decoded with the Argument
                    // binary decoder.
                    if (typeIdNumber == NodeIds.Argument_Encoding_DefaultXml)
                    {
                        typeIdNumber = NodeIds.Argument_Encoding_DefaultBinary;
                    }

                    // Dispatches on the type id; a result that is not an IOpcObject becomes null
                    // and is rejected below.
                    obj = Decode(typeIdNumber, stream) as IOpcObject;
                }
                catch (Exception)
                {
                    // Some servers send packets where the length does not match actual length of serialized body.
                    // The serializer will throw an exception in this case. To workaround this problem, the raw body
                    // is returned in this case.
                    if (length > 0)
                    {
                        // When decoding fails but a positive length was given, the stream is
                        // rewound and exactly that many bytes are returned as a raw body, which
                        // needs a seekable stream.
                        var data = new byte[length];
                        stream.Position = start;
                        stream.Read(data, 0, length);
                        return new ExtensionObject((ByteString)data, typeId);
                    }

                    // With no usable length there is nothing to fall back to, so the original
                    // exception propagates.
                    throw;
                }
             
                if (obj == null)
                {
                    // Decoded bodies must implement IOpcObject; any other result type is refused.
                    throw new Exception("ExtensionObject can only be of IOpcObject so far");
                }
                
                return new ExtensionObject(obj);
            }

            // No body bit means an extension object with no inner object, mirroring what the
            // encoder writes for null.
            return new ExtensionObject((IOpcObject)null);
        }
        
        /// <summary>
        /// Encodes the localized text into a byte buffer.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        public static void EncodeLocalizedText(LocalizedText obj, byte[] buffer, ref int offset)
        {
            // A null argument is encoded as a LocalizedText with no locale and no text, giving a
            // single zero mask byte.
            if (obj == null)
            {
                obj = new LocalizedText();
            }

            var hasLocale = false;
            var hasText = false;
            
            // check for values to encode.
            if (!string.IsNullOrEmpty(obj.Locale))
            {
                hasLocale = true;
            }

            if (!string.IsNullOrEmpty(obj.Text))
            {
                hasText = true;
            }
            
            // encode the encoding mask.
            var encodingMask = (byte)((hasLocale ? 0x1 : 0x0) + ((hasText ? 0x1 : 0x0) << 1));
            // Bit 0 announces a locale and bit 1 a text; with both set the byte is 0x03 and the
            // two strings follow in that order.
            EncodeByte(encodingMask, buffer, ref offset);

            if (hasLocale)
            {
                EncodeString(obj.Locale, buffer, ref offset);
            }

            if (hasText)
            {
                EncodeString(obj.Text, buffer, ref offset);
            }
        }

        /// <summary>
        /// Encodes the localized text into a stream.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="stream">The stream.</param>
        public static void EncodeLocalizedText(LocalizedText obj, Stream stream)
        {
            if (obj == null)
            {
                obj = new LocalizedText();
            }

            var hasLocale = false;
            var hasText = false;
            
            // check for values to encode.
            if (!string.IsNullOrEmpty(obj.Locale))
            {
                hasLocale = true;
            }

            if (!string.IsNullOrEmpty(obj.Text))
            {
                hasText = true;
            }
            
            // encode the encoding mask.
            var encodingMask = (byte)((hasLocale ? 0x1 : 0x0) + ((hasText ? 0x1 : 0x0) << 1));
            // Same layout as the byte-array overload: mask byte, then locale, then text, each
            // written only when non-empty.
            EncodeByte(encodingMask, stream);

            if (hasLocale)
            {
                EncodeString(obj.Locale, stream);
            }

            if (hasText)
            {
                EncodeString(obj.Text, stream);
            }
        }

        /// <summary>
        /// Decodes the localized text from a byte buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static LocalizedText DecodeLocalizedText(byte[] buffer, ref int offset)
        {
            // Fields whose bit is clear keep whatever a new LocalizedText holds, so an empty
            // string on write does not come back as an empty string unless that is the default.
            LocalizedText value = new LocalizedText();

            // read the encoding mask.
            var encodingMask = (ulong)DecodeByte(buffer, ref offset);
            // Bits above 0x2 are ignored.
            var hasLocale = (encodingMask & 0x1) != 0;
            var hasText = (encodingMask & 0x2) != 0;

            if (hasLocale)
            {
                value.Locale = DecodeString(buffer, ref offset);
            }

            if (hasText)
            {
                value.Text = DecodeString(buffer, ref offset);
            }

            return value;
        }

        /// <summary>
        /// Decodes the localized text from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        public static LocalizedText DecodeLocalizedText(Stream stream)
        {
            LocalizedText value = new LocalizedText();

            // read the encoding mask.
            var encodingMask = (ulong)DecodeByte(stream);
            var hasLocale = (encodingMask & 0x1) != 0;
            var hasText = (encodingMask & 0x2) != 0;

            if (hasLocale)
            {
                value.Locale = DecodeString(stream);
            }

            if (hasText)
            {
                value.Text = DecodeString(stream);
            }

            return value;
        }

        /// <summary>
        /// Encodes the node id into a byte buffer.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        public static void EncodeNodeId(NodeId obj, byte[] buffer, ref int offset)
        {
            // Encodes through a non-growable MemoryStream over the buffer tail, then advances
            // offset by the bytes written.
            var stream = new MemoryStream(buffer, offset, buffer.Length - offset, true);

            EncodeNodeId(obj, stream);
            offset += (int)stream.Position;
        }

        /// <summary>
        /// Encodes the node id into a stream.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="stream">The stream.</param>
        public static void EncodeNodeId(NodeId obj, Stream stream)
        {
            if (obj == null)
            {
                // A null NodeId is written as a default NodeId.
                obj = new NodeId();
            }

            // check for twobyte nodeid.
            var encodingBits = NodeIdEncodingBits.Numeric;

            // A null id always takes the smallest form: the mask byte plus one byte holding the
            // low byte of Numeric.
            if (obj.IsNull)
            {
                encodingBits = NodeIdEncodingBits.TwoByte;
            }
            else if (obj.Numeric > 0 && obj.Numeric <= 0xFF && obj.Namespace == 0)
            {
                // Ids 1..255 in namespace 0 need one byte; Numeric 85, Namespace 0 is written as
                // the mask byte then 85.
                encodingBits = NodeIdEncodingBits.TwoByte;
            }
            else if (obj.Numeric > 0 && obj.Numeric <= 0xFFFF && obj.Namespace <= 0xFF)
            {
                // Ids up to 65535 in namespaces up to 255 fit a byte namespace and a UInt16 id;
                // Namespace 2, Numeric 1000 writes 2 then 1000.
                encodingBits = NodeIdEncodingBits.FourByte;
            }
            else if (obj.Numeric > 0)
            {
                // Larger positive ids use the full UInt16 namespace and Int32 id.
                encodingBits = NodeIdEncodingBits.Numeric;
            }
            else if (obj.String != null)
            {
                // Non-numeric ids are tried in the order String, ByteString, Guid, so the first
                // non-null identifier wins.
                encodingBits = NodeIdEncodingBits.String;
            }
            else if (obj.ByteString != null)
            {
                encodingBits = NodeIdEncodingBits.ByteString;
            }
            else if (obj.Guid != Guid.Empty)
            {
                encodingBits = NodeIdEncodingBits.Guid;
            }
            else if (obj.Namespace <= 0xFF)
            {
                // Anything left over falls back to the four-byte form, which truncates Namespace
                // to a byte and Numeric to a UInt16.
                encodingBits = NodeIdEncodingBits.FourByte;
            }
            else
            {
                encodingBits = NodeIdEncodingBits.FourByte;
            }

            // The chosen form's enum value occupies the mask byte on its own; plain NodeIds set no
            // flag bits.
            EncodeByte((byte)(0x0 + (int)encodingBits), stream);
            
            // use switch
            switch ((int)encodingBits) { 
                case (int)NodeIdEncodingBits.TwoByte:
                    // Only the low byte is written, which is exact for the range chosen above.
                    EncodeByte((byte)obj.Numeric, stream);            
                break;

                case (int)NodeIdEncodingBits.FourByte:
                    // One byte of namespace followed by a two-byte id.
                    EncodeByte((byte)obj.Namespace, stream);
                    EncodeUInt16((ushort)obj.Numeric, stream);
                break;        	
                
                case (int)NodeIdEncodingBits.Numeric:
                    // The general numeric form: UInt16 namespace then Int32 id.
                    EncodeUInt16(obj.Namespace, stream);
                    EncodeInt32(obj.Numeric, stream);
                    break;

                case (int)NodeIdEncodingBits.String:
                    // Every non-numeric form starts with the UInt16 namespace, then the identifier
                    // in its own encoding.
                    EncodeUInt16(obj.Namespace, stream);
                    EncodeString(obj.String, stream);
                    break;

                case (int)NodeIdEncodingBits.Guid:
                    EncodeUInt16(obj.Namespace, stream);
                    EncodeGuid(obj.Guid, stream);
                    break;

                case (int)NodeIdEncodingBits.ByteString:
                    EncodeUInt16(obj.Namespace, stream);
                    EncodeByteString(obj.ByteString, stream);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Decodes the node id from a byte buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static NodeId DecodeNodeId(byte[] buffer, ref int offset)
        {
            var stream = new MemoryStream(buffer, offset, buffer.Length - offset, false);
            // Read-only view of the buffer tail; offset advances by the bytes the stream decoder
            // consumed.
            var obj = DecodeNodeId(stream);
            offset += (int)stream.Position;
            return obj;
        }

        /// <summary>
        /// Decodes the node id from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        public static NodeId DecodeNodeId(Stream stream)
        {
	        // Fields not set by the chosen form keep their defaults, so a two-byte id always
	        // decodes into NodeId's default namespace.
	        var obj = new NodeId();

            // encoding bits are stored in the 6 lowest bits.
            var encodingBits = (NodeIdEncodingBits)(int)(DecodeByte(stream) & 0x3f);

            // check for twobyte nodeid.
	        switch ((int)encodingBits) {
	        	// Only the low six bits of the mask byte choose the form; flag bits above them are
	        	// discarded, so an ExpandedNodeId mask decodes here without its extra fields.
	        	case (int)NodeIdEncodingBits.TwoByte:
		            obj.Numeric = DecodeByte(stream);
		            break;
		        case (int)NodeIdEncodingBits.FourByte:
		            // The byte namespace and UInt16 id widen back into the NodeId fields.
		            obj.Namespace = DecodeByte(stream);
		            obj.Numeric = DecodeUInt16(stream);
		            break;        	
		        case (int)NodeIdEncodingBits.Numeric:
	                obj.Namespace = DecodeUInt16(stream);
	                // Numeric is read as Int32, matching how the encoder writes it in this form.
	                obj.Numeric = DecodeInt32(stream);
		            break;

	            case (int)NodeIdEncodingBits.String:
	                obj.Namespace = DecodeUInt16(stream);
	                obj.String = DecodeString(stream);
		            break;
	
	            case (int)NodeIdEncodingBits.Guid:
	                obj.Namespace = DecodeUInt16(stream);
	                obj.Guid = DecodeGuid(stream);
		            break;
		
                case (int)NodeIdEncodingBits.ByteString:
	                obj.Namespace = DecodeUInt16(stream);
	                obj.ByteString = DecodeByteString(stream);
                    break;

                // An unknown form consumes nothing more and returns a default NodeId, so the
                // following bytes are then read as whatever comes next.
                default:
                    break;
	        }

	        return obj;
        }

        /// <summary>
        /// Encodes the expanded node id into a byte buffer.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        public static void EncodeExpandedNodeId(ExpandedNodeId obj, byte[] buffer, ref int offset)
        {
            // Same wrapper pattern: encode into a fixed view of the buffer tail, then add the
            // bytes written to offset.
            var stream = new MemoryStream(buffer, offset, buffer.Length - offset, true);

            EncodeExpandedNodeId(obj, stream);
            offset += (int)stream.Position;
        }

        /// <summary>
        /// Encodes the expanded node id into a stream.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="stream">The stream.</param>
        public static void EncodeExpandedNodeId(ExpandedNodeId obj, Stream stream)
        {
            // The null check goes through the NodeId type; a null argument is replaced by a
            // default ExpandedNodeId.
            if ((NodeId)obj == null)
            {
                obj = new ExpandedNodeId();
            }

            // check for twobyte nodeid.
            var encodingBits = NodeIdEncodingBits.Numeric;

            // Same compact-form choice as EncodeNodeId, except there is no four-byte fallback: an
            // id matching no rule keeps the Numeric form chosen above.
            if (obj.IsNull)
            {
                encodingBits = NodeIdEncodingBits.TwoByte;
            }
            else if (obj.Numeric > 0 && obj.Numeric <= 0xFF && obj.Namespace == 0)
            {
                encodingBits = NodeIdEncodingBits.TwoByte;
            }
            else if (obj.Numeric > 0 && obj.Numeric <= 0xFFFF && obj.Namespace <= 0xFF)
            {
                encodingBits = NodeIdEncodingBits.FourByte;
            }
            else if (obj.Numeric > 0)
            {
                encodingBits = NodeIdEncodingBits.Numeric;
            }
            else if (obj.String != null)
            {
                encodingBits = NodeIdEncodingBits.String;
            }
            else if (obj.ByteString != null)
            {
                encodingBits = NodeIdEncodingBits.ByteString;
            }
            else if (obj.Guid != Guid.Empty)
            {
                encodingBits = NodeIdEncodingBits.Guid;
            }

            // build encoding mask.
            var hasServerIndex = obj.ServerIndex != 0;
            // A null or empty URI is not written and no flag is set.
            var hasNamespaceUri = !String.IsNullOrEmpty(obj.NamespaceURI);
            
            // Adds 0x40 when a server index follows and 0x80 when a namespace URI follows; a
            // two-byte id with both set has both flag bits added to its form value.
            EncodeByte((byte)(0x0 + (int)encodingBits + (hasServerIndex ? 0x40 : 0x00) + (hasNamespaceUri ? 0x80 : 0x00)), stream);
            
            // use switch
	        switch ((int)encodingBits) {
	        	case (int)NodeIdEncodingBits.TwoByte:
		            EncodeByte((byte)obj.Numeric, stream);
		            break;

		        case (int)NodeIdEncodingBits.FourByte:
		            EncodeByte((byte)obj.Namespace, stream);
		            EncodeUInt16((ushort)obj.Numeric, stream);
		            break;        	
		
		        case (int)NodeIdEncodingBits.Numeric:
		            EncodeUInt16(obj.Namespace, stream);
		            EncodeInt32(obj.Numeric, stream);
		            break;

		        case (int)NodeIdEncodingBits.String:
		            EncodeUInt16(obj.Namespace, stream);
		            EncodeString(obj.String, stream);
		            break;

		        case (int)NodeIdEncodingBits.Guid:
		            EncodeUInt16(obj.Namespace, stream);
		            EncodeGuid(obj.Guid, stream);
		            break;
		
		        case (int)NodeIdEncodingBits.ByteString:
		            EncodeUInt16(obj.Namespace, stream);
		            EncodeByteString(obj.ByteString, stream);
		            break;

                default:
                    break;
	        }

	        // encoded namespace uri.
	        if (hasNamespaceUri)
	        {
	            // The URI comes after the node id body and before the server index; the decoder
	            // reads them in the same order.
	            EncodeString(obj.NamespaceURI, stream);
	        }
	            
	        // encode server index.
	        if (hasServerIndex)
	        {
	            // A server index of zero is never written and decodes back as zero.
	            EncodeUInt32(obj.ServerIndex, stream);
	        }
        }

        /// <summary>
        /// Decodes the expanded node id from a byte buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static ExpandedNodeId DecodeExpandedNodeId(byte[] buffer, ref int offset)
        {
            var stream = new MemoryStream(buffer, offset, buffer.Length - offset, false);
            // Read-only view of the buffer tail; offset advances by the bytes consumed.
            var obj = DecodeExpandedNodeId(stream);
            offset += (int)stream.Position;
            return obj;
        }

        /// <summary>
        /// Decodes the expanded node id from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        public static ExpandedNodeId DecodeExpandedNodeId(Stream stream)
        {
            // Optional fields left unread keep their defaults.
            var obj = new ExpandedNodeId();

            // encoding bits are stored in the 6 lowest bits.
            var encodingBits = (ulong)DecodeByte(stream);

            // build encoding mask.
            var hasNamespaceUri = (encodingBits & 0x80) != 0;
            var hasServerIndex = (encodingBits & 0x40) != 0;
            
            // check for twobyte nodeid.
	        switch ((int)(encodingBits & 0x3f)) {
	        	// The body forms are read exactly as in DecodeNodeId.
	        	case (int)NodeIdEncodingBits.TwoByte:
		            obj.Numeric = DecodeByte(stream);
		            break;

		        case (int)NodeIdEncodingBits.FourByte:
		            obj.Namespace = DecodeByte(stream);
		            obj.Numeric = DecodeUInt16(stream);
		            break;        	
		
		        case (int)NodeIdEncodingBits.Numeric:
	                obj.Namespace = DecodeUInt16(stream);
	                obj.Numeric = DecodeInt32(stream);
		            break;

	            case (int)NodeIdEncodingBits.String:
	                obj.Namespace = DecodeUInt16(stream);
	                obj.String = DecodeString(stream);
		            break;
	
	            case (int)NodeIdEncodingBits.Guid:
	                obj.Namespace = DecodeUInt16(stream);
	                obj.Guid = DecodeGuid(stream);
		            break;
		
		        case (int)NodeIdEncodingBits.ByteString:
	                obj.Namespace = DecodeUInt16(stream);
	                obj.ByteString = DecodeByteString(stream);
		            break;

                default:
                    break;
	        }
		
	        // decode namespace uri.
	        if (hasNamespaceUri)
	        {
	            // Read only when 0x80 was set, and before the server index.
	            obj.NamespaceURI = DecodeString(stream);
	        }
	            
	        // decode server index.
	        if (hasServerIndex)
	        {
	            // Read only when 0x40 was set; it is the last field.
	            obj.ServerIndex = DecodeUInt32(stream);
	        }

	        return obj;
        }

        /// <summary>
        /// Encodes the data value into a byte buffer.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        public static void EncodeDataValue(DataValue obj, byte[] buffer, ref int offset)
        {
            // Encodes into a fixed view of the buffer tail and advances offset by the bytes
            // written.
            MemoryStream stream = new MemoryStream(buffer, offset, buffer.Length - offset, true);
            EncodeDataValue(obj, stream);
            offset += (int)stream.Position;
        }
        
        /// <summary>
        /// Encodes the data value into a stream.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="stream">The stream.</param>
        public static void EncodeDataValue(DataValue obj, Stream stream)
        {
            if (obj == null)
            {
                // A null argument is written as an empty DataValue, normally a single mask byte.
                obj = new DataValue();
            }

            // omit null fields.
            var hasValue = obj.Value != null;
            // A status of zero is treated as absent and omitted, so it decodes back as whatever a
            // new DataValue holds.
            var hasQuality = (uint)obj.StatusCode != 0;
            // DateTime.MinValue and zero picoseconds mean absent, so those values are not written.
            var hasTimestamp = obj.SourceTimestamp != DateTime.MinValue;
            var hasServerTimestamp = obj.ServerTimestamp != DateTime.MinValue;
            var hasSourcePicoseconds = obj.SourcePicoseconds > 0;
            var hasServerPicoseconds = obj.ServerPicoseconds > 0;
            
            // build encoding mask.
            var encodingMask = (byte)((hasValue ? 0x1 : 0x0) + ((hasQuality ? 0x1 : 0x0) << 1) + ((hasTimestamp ? 0x1 : 0x0) << 2) + ((hasServerTimestamp ? 0x1 : 0x0) << 3) + ((hasSourcePicoseconds ? 0x1 : 0x0) << 4) + ((hasServerPicoseconds ? 0x1 : 0x0) << 5));
            // Bits 0x1 to 0x20 stand for value, status, source timestamp, server timestamp, source
            // picoseconds and server picoseconds; a value, a non-zero status and a source
            // timestamp give 0x1 + 0x2 + 0x4 = 0x07.
            EncodeByte(encodingMask, stream);
	
	        // write value.
	        if (hasValue)
	        {
                // The value is written as a full Variant including its own mask byte.
                EncodeVariant(obj.Value, stream);
	        }

            // write Quality.
	        if (hasQuality)
	        {
                // The status travels as Int32; the decoder turns it back through uint, so all 32
                // bits survive.
                EncodeInt32((int)obj.StatusCode, stream);
	        }
            
            // write SourceTimestamp.
            if (hasTimestamp)
            {
                // Fields are written in the order value, status, source timestamp, source
                // picoseconds, server timestamp, server picoseconds, which differs from the bit
                // order; the decoder reads them in this same order.
                EncodeDateTime(obj.SourceTimestamp, stream);
            }

            // write SourcePicoseconds.
            if (hasSourcePicoseconds)
            {
                // Source picoseconds sit between the two timestamps.
                EncodeUInt16(obj.SourcePicoseconds, stream);
            }

            // write servertimestamp.
            if (hasServerTimestamp)
            {
                // The server timestamp and its picoseconds come last.
                EncodeDateTime(obj.ServerTimestamp, stream);
            }

            // write ServerPicoseconds.
            if (hasServerPicoseconds)
            {
                EncodeUInt16(obj.ServerPicoseconds, stream);
            }
        }
            
        /// <summary>
        /// Decodes the data value from a byte buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static DataValue DecodeDataValue(byte[] buffer, ref int offset)
        {
            var stream = new MemoryStream(buffer, offset, buffer.Length - offset, false);
            // Read-only view of the buffer tail; offset advances by the bytes consumed.
            var obj = DecodeDataValue(stream);
            offset += (int)stream.Position;
            return obj;
        }

        /// <summary>
        /// Decodes the data value from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        public static DataValue DecodeDataValue(Stream stream)
        {
            // Fields whose bit is clear keep a new DataValue's defaults.
            var obj = new DataValue();
            
            // read encoding mask.
            var encodingMask = (ulong)DecodeByte(stream);
            // Bits above 0x20 are ignored.
            var hasValue = (encodingMask & 0x1) != 0;
            var hasQuality = (encodingMask & 0x2) != 0;
            var hasTimestamp = (encodingMask & 0x4) != 0;
            var hasServerTimestamp = (encodingMask & 0x8) != 0;
            var hasSourcePicoseconds = (encodingMask & 0x10) != 0;
            var hasServerPicoseconds = (encodingMask & 0x20) != 0;
            
            // read value.
	        if (hasValue) {
                // Decoding a Variant can recurse back into DecodeDataValue when the value holds
                // DataValues.
                obj.Value = DecodeVariant(stream);
	        }
            
            // read Quality.
	        if (hasQuality) {
                // Bit-preserving Int32-to-status conversion matching EncodeDataValue.
                obj.StatusCode = (StatusCodes)(uint)DecodeInt32(stream);
	        }
            
            // read SourceTimestamp.
            if (hasTimestamp)
            {
                obj.SourceTimestamp = DecodeDateTime(stream);
            }

            // read SourcePicoseconds.
            if (hasSourcePicoseconds)
            {
                // Source picoseconds are read before the server timestamp to match the write
                // order, not the mask bit order.
                obj.SourcePicoseconds = DecodeUInt16(stream);
            }

            // read servertimestamp.
            if (hasServerTimestamp)
            {
                obj.ServerTimestamp = DecodeDateTime(stream);
            }

            // read ServerPicoseconds.
            if (hasServerPicoseconds)
            {
                // Server picoseconds are the final field.
                obj.ServerPicoseconds = DecodeUInt16(stream);
            }
    
	        return obj;
        }

        /// <summary>
        /// Encodes the qualified name into a byte buffer.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        public static void EncodeQualifiedName(QualifiedName obj, byte[] buffer, ref int offset)
        {
            if (obj == null)
            {
                // A null name is encoded as a default QualifiedName.
                obj = new QualifiedName();
            }

            // encode the namespace index and the name.
            EncodeUInt16(obj.NamespaceIndex, buffer, ref offset);
            // No mask byte: a qualified name is always a UInt16 namespace index followed by the
            // name string.
            EncodeString(obj.Name, buffer, ref offset);
        }

        /// <summary>
        /// Encodes the qualified name into a stream.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="stream">The stream.</param>
        public static void EncodeQualifiedName(QualifiedName obj, Stream stream)
        {
            if (obj == null)
            {
                obj = new QualifiedName();
            }

            // encode the namespace index and the name.
            EncodeUInt16(obj.NamespaceIndex, stream);
            EncodeString(obj.Name, stream);
        }

        /// <summary>
        /// Decodes the qualified name from a byte buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static QualifiedName DecodeQualifiedName(byte[] buffer, ref int offset)
        {
            // Reads the same two fields in the same order the encoder writes them.
            QualifiedName value = new QualifiedName();

            // read the namespace index.
            value.NamespaceIndex = DecodeUInt16(buffer, ref offset);

            // read the name.
            value.Name = DecodeString(buffer, ref offset);

            return value;
        }

        /// <summary>
        /// Decodes the qualified name from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns></returns>
        public static QualifiedName DecodeQualifiedName(Stream stream)
        {
            // Stream form of the same two-field layout.
            QualifiedName value = new QualifiedName();
            
            // read the namespace index.
            value.NamespaceIndex = DecodeUInt16(stream);

            // read the name.
            value.Name = DecodeString(stream);

            return value;
        }

        /// <summary>
        /// Encodes a array of objects.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        public static void EncodeArray(IList<IOpcObject> array, byte[] buffer, ref int offset)
        {
            if (array == null)
            {
                // A null list is written as count -1, which array decoders read back as null
                // rather than an empty array.
                EncodeInt32(-1, buffer, ref offset);
                return;
            }

            // The count prefix is followed by each element encoded in order.
            EncodeInt32(array.Count, buffer, ref offset);

            for (int ii = 0; ii < array.Count; ii++)
            {
                // Each element is encoded through the general Encode dispatcher using its own
                // binary encoding id, so list members may be of different types.
                Encode(array[ii].BinaryEncodingId, (object)array[ii], buffer, ref offset);
            }
        }

        /// <summary>
        /// Encodes a array of objects.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="stream">The stream.</param>
        public static void EncodeArray(IList<IOpcObject> array, Stream stream)
        {
            if (array == null)
            {
                EncodeInt32(-1, stream);
                return;
            }

            // Stream form of the same count-then-elements layout; null is written as -1.
            EncodeInt32(array.Count, stream);

            for (int ii = 0; ii < array.Count; ii++)
            {
                // Same per-element dispatch as the byte-array overload.
                Encode(array[ii].BinaryEncodingId, (object)array[ii], stream);
            }
        }

        /// <summary>
        /// Decodes a array of objects.
        /// </summary>
        /// <typeparam name="TYPE">The type of the elements.</typeparam>
        /// <param name="objtype">The objtype.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static TYPE[] DecodeArray<TYPE>(NodeIds objtype, byte[] buffer, ref int offset)
        {
            // A null or empty buffer returns null without reading anything or moving offset.
            if (buffer == null || buffer.Length == 0)
            {
                return null;
            }

            // The count prefix advances offset by four bytes.
            int count = DecodeInt32(buffer, ref offset);

            // A negative count means a null array, matching what EncodeArray writes for a null
            // list.
            if (count < 0)
            {
                return null;
            }

            // Each element takes at least one byte, so with a 100-byte buffer and offset 20 after
            // the count, at most 80 elements are accepted.
            if (count > buffer.Length - offset)
            {
                throw new Exception("Array length exceeds the remaining data: " + count);
            }

            TYPE[] array = new TYPE[count];

            for (int ii = 0; ii < count; ii++)
            {
                // Each element is decoded by the type-specific decoder for objtype and cast to
                // TYPE, which throws InvalidCastException if the result does not fit.
                array[ii] = (TYPE)Decode(objtype, buffer, ref offset);
            }

            return array;
        }

        /// <summary>
        /// Rejects a declared element count that cannot fit in the remaining stream bytes before
        /// any memory is allocated; non-seekable streams are not checked.
        /// </summary>
        private static void CheckArrayLength(Stream stream, int length, int minElementSize)
        {
            // Integer division of the remaining bytes by the minimum element size gives the
            // largest plausible count: with 10 bytes left and 4-byte elements, 10 / 4 = 2, so a
            // length of 3 throws.
            if (stream.CanSeek && length > (stream.Length - stream.Position) / minElementSize)
            {
                throw new Exception("Array length exceeds the remaining data: " + length);
            }
        }
    }
}

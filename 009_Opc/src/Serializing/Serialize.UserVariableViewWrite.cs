/*
 * Encodes and decodes identity tokens, variable, variable-type and view attributes and nodes, and
 * write requests and responses as flat sequences of fields on a stream. Each decoder reads fields
 * in exactly the order its encoder writes them, so both sides together define the wire layout.
 * Each encoder first replaces a null argument with a newly constructed default object, so a null
 * input still produces a complete record. Arrays and lists are written as an Int32 count followed
 * by the elements, with -1 marking a null collection, and decoders pass every count through
 * CheckArrayLength before allocating. The byte-buffer Decode overload wraps part of a buffer in a
 * stream and advances the caller's offset by the bytes consumed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

using Opc.Types;

namespace Opc.Serializing
{
    /// <summary>
    /// SDK functions used to encode and decode values.
    /// </summary>
    public partial class Serialize
    {
        /// <summary>
        /// Encodes a UserNameIdentityToken to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeUserNameIdentityToken(UserNameIdentityToken obj, Stream stream)
        {
            // Replacing null with a default object means the default field values are written
            // rather than nothing, which keeps the decoder's fixed sequence of four reads aligned.
            if (obj == null) obj = new UserNameIdentityToken();

            // The field order here is the format. DecodeUserNameIdentityToken reads the same four
            // fields in the same order, so any reorder or insertion must be mirrored there.
            EncodeString(obj.PolicyId, stream);
            EncodeString(obj.UserName, stream);
            // The password goes through the byte-string encoder rather than the string encoder,
            // and the decoder reads it back with DecodeByteString at the same position.
            EncodeByteString(obj.Password, stream);
            EncodeString(obj.EncryptionAlgorithm, stream);
        }
        
        /// <summary>
        /// Decodes a UserNameIdentityToken from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static UserNameIdentityToken DecodeUserNameIdentityToken(Stream stream)
        {
            UserNameIdentityToken value = new UserNameIdentityToken();

            // Each read consumes the bytes of the previous field, so these assignments cannot be
            // reordered independently of the encoder.
            value.PolicyId = DecodeString(stream);
            value.UserName = DecodeString(stream);
            value.Password = DecodeByteString(stream);
            value.EncryptionAlgorithm = DecodeString(stream);

            return value;
        }
        
        /// <summary>
        /// Encodes a VariableAttributes to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeVariableAttributes(VariableAttributes obj, Stream stream)
        {
            // A null argument encodes as a default VariableAttributes, so a reader of the stream
            // cannot tell it apart from an object that was explicitly left at its defaults.
            if (obj == null) obj = new VariableAttributes();

            // The attribute mask enum is written as its Int32 value. The decoder casts the integer
            // back without range checking, so undefined bit combinations survive a round trip.
            EncodeInt32((int)obj.SpecifiedAttributes, stream);
            EncodeLocalizedText(obj.DisplayName, stream);
            EncodeLocalizedText(obj.Description, stream);
            EncodeUInt32(obj.WriteMask, stream);
            EncodeUInt32(obj.UserWriteMask, stream);
            EncodeVariant(obj.Value, stream);
            EncodeNodeId(obj.DataType, stream);
            EncodeInt32(obj.ValueRank, stream);
            
            // A null array is written as count -1, which is distinct from an empty array written
            // as count 0. This lets the decoder restore null and empty as different values.
            if (obj.ArrayDimensions == null)
            {
                EncodeInt32(-1, stream);
            }
            else
            {
                // The count precedes the elements, so the decoder knows how many UInt32 values to
                // read before moving on to AccessLevel.
                EncodeInt32(obj.ArrayDimensions.Length, stream);
                for (int ii = 0; ii < obj.ArrayDimensions.Length; ii++)
                {
                    EncodeUInt32(obj.ArrayDimensions[ii], stream);
                }
            }

            // These trailing fields are written directly after the dimension values, with no
            // separator or length, so they are found only by position.
            EncodeByte(obj.AccessLevel, stream);
            EncodeByte(obj.UserAccessLevel, stream);
            EncodeDouble(obj.MinimumSamplingInterval, stream);
            EncodeBoolean(obj.Historizing, stream);
        }

        /// <summary>
        /// Decodes a VariableAttributes from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static VariableAttributes DecodeVariableAttributes(Stream stream)
        {
            VariableAttributes value = new VariableAttributes();

            // The integer is cast straight to NodeAttributesMask. Enum casts accept any Int32, so
            // an unexpected value is kept rather than rejected.
            value.SpecifiedAttributes = (NodeAttributesMask)DecodeInt32(stream);
            value.DisplayName = DecodeLocalizedText(stream);
            value.Description = DecodeLocalizedText(stream);
            value.WriteMask = DecodeUInt32(stream);
            value.UserWriteMask = DecodeUInt32(stream);
            value.Value = DecodeVariant(stream);
            value.DataType = DecodeNodeId(stream);
            value.ValueRank = DecodeInt32(stream);

            // CheckArrayLength rejects a count larger than the bytes left on a seekable stream
            // before anything is allocated. For example, a count of 1000 with 40 bytes remaining
            // throws EndOfStreamException instead of allocating 1000 entries.
            int length = CheckArrayLength(DecodeInt32(stream), stream);
            // Any negative count fails this test, not only -1, so ArrayDimensions stays null and
            // the loop below runs zero times. A count of 0 yields an empty array.
            if (length > -1) value.ArrayDimensions = new uint[length];
            for (int ii = 0; ii < length; ii++)
            {
                value.ArrayDimensions[ii] = DecodeUInt32(stream);
            }

            // A wrong dimension count above would shift every read from here on, so these values
            // depend on the array having consumed exactly its encoded length.
            value.AccessLevel = DecodeByte(stream);
            value.UserAccessLevel = DecodeByte(stream);
            value.MinimumSamplingInterval = DecodeDouble(stream);
            value.Historizing = DecodeBoolean(stream);

            return value;
        }

        /// <summary>
        /// Encodes a VariableNode to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeVariableNode(VariableNode obj, Stream stream)
        {
            // The node form differs from VariableAttributes in two ways. It begins with NodeId,
            // NodeClass and BrowseName and carries a reference list, but it has no
            // SpecifiedAttributes mask. The fields after the references follow the same layout as
            // the attributes record.
            if (obj == null) obj = new VariableNode();

            EncodeNodeId(obj.NodeId, stream);
            // NodeClass is written as its Int32 value, and DecodeVariableNode casts it back the
            // same way.
            EncodeInt32((int)obj.NodeClass, stream);
            EncodeQualifiedName(obj.BrowseName, stream);
            EncodeLocalizedText(obj.DisplayName, stream);
            EncodeLocalizedText(obj.Description, stream);
            EncodeUInt32(obj.WriteMask, stream);
            EncodeUInt32(obj.UserWriteMask, stream);
            
            // A null reference list is written as -1. Otherwise the list count is written,
            // followed by each element in list order through EncodeReferenceNode.
            if (obj.References == null)
            {
                EncodeInt32(-1, stream);
            }
            else
            {
                EncodeInt32(obj.References.Count, stream);
                for (int ii = 0; ii < obj.References.Count; ii++)
                {
                    EncodeReferenceNode(obj.References[ii], stream);
                }
            }

            EncodeVariant(obj.Value, stream);
            EncodeNodeId(obj.DataType, stream);
            EncodeInt32(obj.ValueRank, stream);
            
            // The same null-as-minus-one convention applies to ArrayDimensions, which is a second,
            // independent length-prefixed block after the value fields.
            if (obj.ArrayDimensions == null)
            {
                EncodeInt32(-1, stream);
            }
            else
            {
                EncodeInt32(obj.ArrayDimensions.Length, stream);
                for (int ii = 0; ii < obj.ArrayDimensions.Length; ii++)
                {
                    EncodeUInt32(obj.ArrayDimensions[ii], stream);
                }
            }

            EncodeByte(obj.AccessLevel, stream);
            EncodeByte(obj.UserAccessLevel, stream);
            EncodeDouble(obj.MinimumSamplingInterval, stream);
            EncodeBoolean(obj.Historizing, stream);
        }

        /// <summary>
        /// Decodes a VariableNode from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static VariableNode DecodeVariableNode(Stream stream)
        {
            VariableNode value = new VariableNode();

            value.NodeId = DecodeNodeId(stream);
            value.NodeClass = (NodeClass)DecodeInt32(stream);
            value.BrowseName = DecodeQualifiedName(stream);
            value.DisplayName = DecodeLocalizedText(stream);
            value.Description = DecodeLocalizedText(stream);
            value.WriteMask = DecodeUInt32(stream);
            value.UserWriteMask = DecodeUInt32(stream);

            // The checked count is used as the list capacity. A negative count leaves References
            // null, so callers must handle null as well as an empty list.
            int length = CheckArrayLength(DecodeInt32(stream), stream);
            if (length > -1) value.References = new List<ReferenceNode>(length);
            for (int ii = 0; ii < length; ii++)
            {
                value.References.Add(DecodeReferenceNode(stream));
            }

            value.Value = DecodeVariant(stream);
            value.DataType = DecodeNodeId(stream);
            value.ValueRank = DecodeInt32(stream);

            // The length variable is reused for the second array. CheckArrayLength runs again
            // here, so the count is compared against the bytes remaining at this later position,
            // not at the first check.
            length = CheckArrayLength(DecodeInt32(stream), stream);
            if (length > -1) value.ArrayDimensions = new uint[length];
            for (int ii = 0; ii < length; ii++)
            {
                value.ArrayDimensions[ii] = DecodeUInt32(stream);
            }

            value.AccessLevel = DecodeByte(stream);
            value.UserAccessLevel = DecodeByte(stream);
            value.MinimumSamplingInterval = DecodeDouble(stream);
            value.Historizing = DecodeBoolean(stream);

            return value;
        }

        /// <summary>
        /// Encodes a VariableTypeAttributes to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeVariableTypeAttributes(VariableTypeAttributes obj, Stream stream)
        {
            // This record matches VariableAttributes up to ArrayDimensions, then ends with
            // IsAbstract instead of the access levels, sampling interval and historizing flag.
            if (obj == null) obj = new VariableTypeAttributes();

            EncodeInt32((int)obj.SpecifiedAttributes, stream);
            EncodeLocalizedText(obj.DisplayName, stream);
            EncodeLocalizedText(obj.Description, stream);
            EncodeUInt32(obj.WriteMask, stream);
            EncodeUInt32(obj.UserWriteMask, stream);
            EncodeVariant(obj.Value, stream);
            EncodeNodeId(obj.DataType, stream);
            EncodeInt32(obj.ValueRank, stream);
            
            // Null dimensions are written as -1 and non-null ones as count then elements, matching
            // the decode loop in DecodeVariableTypeAttributes.
            if (obj.ArrayDimensions == null)
            {
                EncodeInt32(-1, stream);
            }
            else
            {
                EncodeInt32(obj.ArrayDimensions.Length, stream);
                for (int ii = 0; ii < obj.ArrayDimensions.Length; ii++)
                {
                    EncodeUInt32(obj.ArrayDimensions[ii], stream);
                }
            }

            EncodeBoolean(obj.IsAbstract, stream);
        }

        /// <summary>
        /// Decodes a VariableTypeAttributes from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static VariableTypeAttributes DecodeVariableTypeAttributes(Stream stream)
        {
            VariableTypeAttributes value = new VariableTypeAttributes();

            value.SpecifiedAttributes = (NodeAttributesMask)DecodeInt32(stream);
            value.DisplayName = DecodeLocalizedText(stream);
            value.Description = DecodeLocalizedText(stream);
            value.WriteMask = DecodeUInt32(stream);
            value.UserWriteMask = DecodeUInt32(stream);
            value.Value = DecodeVariant(stream);
            value.DataType = DecodeNodeId(stream);
            value.ValueRank = DecodeInt32(stream);

            // The length check and the null-for-negative rule work here exactly as in
            // DecodeVariableAttributes.
            int length = CheckArrayLength(DecodeInt32(stream), stream);
            if (length > -1) value.ArrayDimensions = new uint[length];
            for (int ii = 0; ii < length; ii++)
            {
                value.ArrayDimensions[ii] = DecodeUInt32(stream);
            }

            // IsAbstract is the final field and is read only after the dimension loop has consumed
            // its elements.
            value.IsAbstract = DecodeBoolean(stream);

            return value;
        }

        /// <summary>
        /// Encodes a VariableTypeNode to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeVariableTypeNode(VariableTypeNode obj, Stream stream)
        {
            // The layout is NodeId, NodeClass, BrowseName, the common text and mask fields,
            // references, value fields, dimensions, and finally IsAbstract.
            if (obj == null) obj = new VariableTypeNode();

            EncodeNodeId(obj.NodeId, stream);
            EncodeInt32((int)obj.NodeClass, stream);
            EncodeQualifiedName(obj.BrowseName, stream);
            EncodeLocalizedText(obj.DisplayName, stream);
            EncodeLocalizedText(obj.Description, stream);
            EncodeUInt32(obj.WriteMask, stream);
            EncodeUInt32(obj.UserWriteMask, stream);
            
            // The reference list uses the -1 marker for null, so an empty list and a missing list
            // encode differently.
            if (obj.References == null)
            {
                EncodeInt32(-1, stream);
            }
            else
            {
                EncodeInt32(obj.References.Count, stream);
                for (int ii = 0; ii < obj.References.Count; ii++)
                {
                    EncodeReferenceNode(obj.References[ii], stream);
                }
            }

            EncodeVariant(obj.Value, stream);
            EncodeNodeId(obj.DataType, stream);
            EncodeInt32(obj.ValueRank, stream);
            
            if (obj.ArrayDimensions == null)
            {
                EncodeInt32(-1, stream);
            }
            else
            {
                EncodeInt32(obj.ArrayDimensions.Length, stream);
                for (int ii = 0; ii < obj.ArrayDimensions.Length; ii++)
                {
                    EncodeUInt32(obj.ArrayDimensions[ii], stream);
                }
            }

            EncodeBoolean(obj.IsAbstract, stream);
        }

        /// <summary>
        /// Decodes a VariableTypeNode from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static VariableTypeNode DecodeVariableTypeNode(Stream stream)
        {
            VariableTypeNode value = new VariableTypeNode();

            value.NodeId = DecodeNodeId(stream);
            value.NodeClass = (NodeClass)DecodeInt32(stream);
            value.BrowseName = DecodeQualifiedName(stream);
            value.DisplayName = DecodeLocalizedText(stream);
            value.Description = DecodeLocalizedText(stream);
            value.WriteMask = DecodeUInt32(stream);
            value.UserWriteMask = DecodeUInt32(stream);

            // A negative reference count leaves References null. A positive count is first checked
            // against the remaining stream bytes.
            int length = CheckArrayLength(DecodeInt32(stream), stream);
            if (length > -1) value.References = new List<ReferenceNode>(length);
            for (int ii = 0; ii < length; ii++)
            {
                value.References.Add(DecodeReferenceNode(stream));
            }

            value.Value = DecodeVariant(stream);
            value.DataType = DecodeNodeId(stream);
            value.ValueRank = DecodeInt32(stream);

            // The dimension count is checked separately against whatever bytes remain after the
            // references and value fields have been read.
            length = CheckArrayLength(DecodeInt32(stream), stream);
            if (length > -1) value.ArrayDimensions = new uint[length];
            for (int ii = 0; ii < length; ii++)
            {
                value.ArrayDimensions[ii] = DecodeUInt32(stream);
            }

            value.IsAbstract = DecodeBoolean(stream);

            return value;
        }

        /// <summary>
        /// Encodes a ViewAttributes to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeViewAttributes(ViewAttributes obj, Stream stream)
        {
            // A view record holds no arrays, so it is a fixed sequence of seven fields with no
            // length prefixes.
            if (obj == null) obj = new ViewAttributes();

            EncodeInt32((int)obj.SpecifiedAttributes, stream);
            EncodeLocalizedText(obj.DisplayName, stream);
            EncodeLocalizedText(obj.Description, stream);
            EncodeUInt32(obj.WriteMask, stream);
            EncodeUInt32(obj.UserWriteMask, stream);
            // ContainsNoLoops and EventNotifier follow the common text and mask fields, and
            // DecodeViewAttributes reads them in this order.
            EncodeBoolean(obj.ContainsNoLoops, stream);
            EncodeByte(obj.EventNotifier, stream);
        }

        /// <summary>
        /// Decodes a ViewAttributes from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static ViewAttributes DecodeViewAttributes(Stream stream)
        {
            ViewAttributes value = new ViewAttributes();

            value.SpecifiedAttributes = (NodeAttributesMask)DecodeInt32(stream);
            value.DisplayName = DecodeLocalizedText(stream);
            value.Description = DecodeLocalizedText(stream);
            value.WriteMask = DecodeUInt32(stream);
            value.UserWriteMask = DecodeUInt32(stream);
            value.ContainsNoLoops = DecodeBoolean(stream);
            value.EventNotifier = DecodeByte(stream);

            return value;
        }

        /// <summary>
        /// Encodes a ViewNode to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeViewNode(ViewNode obj, Stream stream)
        {
            // ViewNode adds NodeId, NodeClass, BrowseName and the reference list to the view
            // fields. The references sit between UserWriteMask and ContainsNoLoops.
            if (obj == null) obj = new ViewNode();

            EncodeNodeId(obj.NodeId, stream);
            EncodeInt32((int)obj.NodeClass, stream);
            EncodeQualifiedName(obj.BrowseName, stream);
            EncodeLocalizedText(obj.DisplayName, stream);
            EncodeLocalizedText(obj.Description, stream);
            EncodeUInt32(obj.WriteMask, stream);
            EncodeUInt32(obj.UserWriteMask, stream);
            
            // Null references become count -1, and DecodeViewNode restores that as a null list.
            if (obj.References == null)
            {
                EncodeInt32(-1, stream);
            }
            else
            {
                EncodeInt32(obj.References.Count, stream);
                for (int ii = 0; ii < obj.References.Count; ii++)
                {
                    EncodeReferenceNode(obj.References[ii], stream);
                }
            }

            EncodeBoolean(obj.ContainsNoLoops, stream);
            EncodeByte(obj.EventNotifier, stream);
        }

        /// <summary>
        /// Decodes a ViewNode from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static ViewNode DecodeViewNode(Stream stream)
        {
            ViewNode value = new ViewNode();

            value.NodeId = DecodeNodeId(stream);
            value.NodeClass = (NodeClass)DecodeInt32(stream);
            value.BrowseName = DecodeQualifiedName(stream);
            value.DisplayName = DecodeLocalizedText(stream);
            value.Description = DecodeLocalizedText(stream);
            value.WriteMask = DecodeUInt32(stream);
            value.UserWriteMask = DecodeUInt32(stream);

            // Same checked-count pattern as the other node decoders. The two boolean and byte
            // fields after it are read only once every reference has been consumed.
            int length = CheckArrayLength(DecodeInt32(stream), stream);
            if (length > -1) value.References = new List<ReferenceNode>(length);
            for (int ii = 0; ii < length; ii++)
            {
                value.References.Add(DecodeReferenceNode(stream));
            }

            value.ContainsNoLoops = DecodeBoolean(stream);
            value.EventNotifier = DecodeByte(stream);

            return value;
        }

        /// <summary>
        /// Encodes a WriteValue to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeWriteValue(WriteValue obj, Stream stream)
        {
            // A WriteValue is four fields in order: target NodeId, AttributeId, IndexRange as a
            // string, and the DataValue to write.
            if (obj == null) obj = new WriteValue();

            EncodeNodeId(obj.NodeId, stream);
            EncodeUInt32(obj.AttributeId, stream);
            EncodeString(obj.IndexRange, stream);
            EncodeDataValue(obj.Value, stream);
        }

        /// <summary>
        /// Decodes a WriteValue from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static WriteValue DecodeWriteValue(Stream stream)
        {
            // The decoder mirrors the encoder's four-field order, with the DataValue read last.
            WriteValue value = new WriteValue();

            value.NodeId = DecodeNodeId(stream);
            value.AttributeId = DecodeUInt32(stream);
            value.IndexRange = DecodeString(stream);
            value.Value = DecodeDataValue(stream);

            return value;
        }

        /// <summary>
        /// Encodes a WriteRequest to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeWriteRequest(WriteRequest obj, Stream stream)
        {
            // A null request encodes as a default WriteRequest, including whatever default
            // NodesToWrite that type holds.
            if (obj == null) obj = new WriteRequest();

            // The header comes first so that a reader can decode it before knowing how many write
            // entries follow.
            EncodeRequestHeader(obj.RequestHeader, stream);
            
            // Returning right after the -1 count works only because NodesToWrite is the last
            // field. Any field added after it would also have to be written before this return.
            if (obj.NodesToWrite == null)
            {
                EncodeInt32(-1, stream);
                return;
            }

            // Each entry is passed to EncodeWriteValue, which turns a null element into a default
            // WriteValue. A null slot therefore decodes as a non-null default object.
            EncodeInt32(obj.NodesToWrite.Length, stream);
            for (int ii = 0; ii < obj.NodesToWrite.Length; ii++)
            {
                EncodeWriteValue(obj.NodesToWrite[ii], stream);
            }
        }

        /// <summary>
        /// Decodes a WriteRequest from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static WriteRequest DecodeWriteRequest(Stream stream)
        {
            WriteRequest value = new WriteRequest();

            value.RequestHeader = DecodeRequestHeader(stream);

            // A count larger than the remaining bytes throws before the array is built, and a
            // negative count leaves NodesToWrite null.
            int length = CheckArrayLength(DecodeInt32(stream), stream);
            if (length > -1) value.NodesToWrite = new WriteValue[length];
            for (int ii = 0; ii < length; ii++)
            {
                value.NodesToWrite[ii] = DecodeWriteValue(stream);
            }

            return value;
        }

        /// <summary>
        /// Encodes a WriteResponse to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeWriteResponse(WriteResponse obj, Stream stream)
        {
            if (obj == null) obj = new WriteResponse();

            // The response layout is the header followed by two independent length-prefixed
            // arrays: status results, then diagnostics.
            EncodeResponseHeader(obj.ResponseHeader, stream);
            
            if (obj.Results == null)
            {
                EncodeInt32(-1, stream);
            }
            else
            {
                EncodeInt32(obj.Results.Length, stream);
                for (int ii = 0; ii < obj.Results.Length; ii++)
                {
                    // Each StatusCodes value is written as its Int32 value, and the decoder casts
                    // it back. Any integer round-trips, including values with no named member.
                    EncodeInt32((int)obj.Results[ii], stream);
                }
            }

            // As in EncodeWriteRequest, the early return after -1 is only correct because
            // DiagnosticInfos is the final field.
            if (obj.DiagnosticInfos == null)
            {
                EncodeInt32(-1, stream);
                return;
            }

            EncodeInt32(obj.DiagnosticInfos.Length, stream);
            for (int ii = 0; ii < obj.DiagnosticInfos.Length; ii++)
            {
                EncodeDiagnosticInfo(obj.DiagnosticInfos[ii], stream);
            }
        }

        /// <summary>
        /// Decodes a WriteResponse from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static WriteResponse DecodeWriteResponse(Stream stream)
        {
            WriteResponse value = new WriteResponse();

            value.ResponseHeader = DecodeResponseHeader(stream);

            // The results count is validated against the remaining bytes before StatusCodes[] is
            // allocated. A negative count leaves Results null.
            int length = CheckArrayLength(DecodeInt32(stream), stream);
            if (length > -1) value.Results = new StatusCodes[length];
            for (int ii = 0; ii < length; ii++)
            {
                value.Results[ii] = (StatusCodes)DecodeInt32(stream);
            }

            // The diagnostics count is checked against the bytes left after all the results have
            // been read, which is a smaller bound than for the first array.
            length = CheckArrayLength(DecodeInt32(stream), stream);
            if (length > -1) value.DiagnosticInfos = new DiagnosticInfo[length];
            for (int ii = 0; ii < length; ii++)
            {
                value.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream);
            }

            return value;
        }

        /// <summary>
        /// Encodes a IssuedIdentityToken to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeIssuedIdentityToken(IssuedIdentityToken obj, Stream stream)
        {
            // The issued token carries only the policy id, the opaque token bytes and the
            // algorithm string, in that order.
            if (obj == null) obj = new IssuedIdentityToken();

            EncodeString(obj.PolicyId, stream);
            EncodeByteString(obj.TokenData, stream);
            EncodeString(obj.EncryptionAlgorithm, stream);
        }
        
        /// <summary>
        /// Decodes a IssuedIdentityToken from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static IssuedIdentityToken DecodeIssuedIdentityToken(Stream stream)
        {
            IssuedIdentityToken value = new IssuedIdentityToken();

            // Reads follow the encoder's order exactly: string, byte string, string.
            value.PolicyId = DecodeString(stream);
            value.TokenData = DecodeByteString(stream);
            value.EncryptionAlgorithm = DecodeString(stream);

            return value;
        }
        
        /// <summary>
        /// Encodes a X509IdentityToken to a stream.
        /// </summary>
        /// <param name="obj">The object to encode.</param>
        /// <param name="stream">The stream to write to.</param>
        public static void EncodeX509IdentityToken(X509IdentityToken obj, Stream stream)
        {
            // The X509 token has just two fields: the policy id and the certificate bytes, written
            // as a byte string.
            if (obj == null) obj = new X509IdentityToken();

            EncodeString(obj.PolicyId, stream);
            EncodeByteString(obj.CertificateData, stream);
        }
        
        /// <summary>
        /// Decodes a X509IdentityToken from a stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public static X509IdentityToken DecodeX509IdentityToken(Stream stream)
        {
            X509IdentityToken value = new X509IdentityToken();

            // Both fields are read in encode order, with nothing following the certificate bytes.
            value.PolicyId = DecodeString(stream);
            value.CertificateData = DecodeByteString(stream);

            return value;
        }

        /// <summary>
        /// Decodes a object from a buffer.
        /// </summary>
        public static object Decode(NodeIds objtype, byte[] buffer, ref int offset)
        {
            // The stream views the buffer from offset to its end and is not writable. Its Position
            // counts from offset, not from the start of the buffer. If offset exceeds
            // buffer.Length, the computed count is negative and the MemoryStream constructor
            // throws.
            MemoryStream istrm = new MemoryStream(buffer, offset, buffer.Length-offset, false);
            // Which structure is decoded depends on objtype, which is passed through to the
            // stream-based Decode overload.
            object value = Decode(objtype, istrm);
            // Adding the stream's Position turns a relative count into an absolute index. For
            // example, offset 10 with 25 bytes consumed leaves offset at 35, the start of the next
            // record. If decoding throws, this line is skipped and offset is unchanged.
            offset += (int)istrm.Position;
            return value;
        }

        /// <summary>
        /// Ensures a decoded array length does not exceed the bytes left in the stream.
        /// </summary>
        private static int CheckArrayLength(int length, Stream stream)
        {
            // Only positive counts are tested, so 0 and negative values pass through for callers
            // to treat as empty or null. Non-seekable streams skip the test. For example, Length
            // 50 and Position 40 leave 10 bytes: a count of 11 throws, and a count of 10 passes.
            if (length > 0 && stream.CanSeek && length > stream.Length - stream.Position)
            {
                throw new EndOfStreamException();
            }

            // The count is returned unchanged, including negative values, so each caller's length
            // > -1 test decides whether the collection stays null.
            return length;
        }
    }
}

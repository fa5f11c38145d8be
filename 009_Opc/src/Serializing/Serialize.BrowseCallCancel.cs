/*
 * Converts the messages for browsing nodes, translating browse paths, calling methods, cancelling
 * requests and closing a secure channel to and from a binary stream. Each type has one static
 * encoder and one decoder, and each writes or reads fields in a fixed order. Composite types nest:
 * an encoder writes its header, then its scalars, then each array as an Int32 count followed by
 * its elements, and hands every element to that element type's own encoder. Decoders read in
 * exactly the same order, so both sides of a pair must list fields identically or every later
 * field is misread. Encoders write a default object for a null argument and -1 for a null array,
 * while every decoded array count goes through DecodeArrayLength. Two byte-array overloads for the
 * close request wrap a window of the caller's buffer in a MemoryStream and advance the caller's
 * offset by the bytes used.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Opc.Serializing
{
    public partial class Serialize
    {
        // Decode an array length prefix; every element takes at least one byte of the stream
        private static int DecodeArrayLength(System.IO.Stream stream)
        {
            // The count is read as a signed Int32, so a negative value such as -1 passes through
            // unchanged. Callers treat any negative count as no array and run their element loops
            // zero times.
            int length = DecodeInt32(stream);
            // Only positive counts on a seekable stream are checked, against the bytes left,
            // computed in long arithmetic as Length minus Position. With Position 100 and Length
            // 108 there are 8 bytes left, so a count of 8 passes and 9 throws. On a stream that
            // cannot seek, the check is skipped and the count is returned as read.
            if (length > 0 && stream.CanSeek && length > stream.Length - stream.Position)
            {
                // Throwing here happens before any caller allocates, so a count larger than the
                // remaining data never sizes an array.
                throw new EndOfStreamException();
            }
            return length;
        }

        // Decode ArrayTestType
        public static Opc.Types.ArrayTestType DecodeArrayTestType(System.IO.Stream stream)
        {
            // Reads twenty-five arrays in a fixed sequence, from Booleans through
            // EnumeratedValues. Each uses the same three steps of count, optional allocation and
            // element loop, so the byte layout must follow exactly this order.
            Opc.Types.ArrayTestType decoded = new Opc.Types.ArrayTestType();
            // A negative count skips both the allocation and the loop, which leaves Booleans as
            // the constructor set it. A count of 0 instead yields an empty array.
            int Booleansength = DecodeArrayLength(stream);
            if (Booleansength > -1) { decoded.Booleans = new bool[Booleansength]; }
            // Elements are read back to back with no per-element prefix beyond what each element
            // decoder reads itself. An exception inside any element decoder abandons the whole
            // object, and the stream is left partly consumed.
            for (int ii = 0; ii < Booleansength; ii++) { decoded.Booleans[ii] = DecodeBoolean(stream); }
            int SBytessength = DecodeArrayLength(stream);
            if (SBytessength > -1) { decoded.SBytes = new System.SByte[SBytessength]; }
            for (int ii = 0; ii < SBytessength; ii++) { decoded.SBytes[ii] = DecodeSByte(stream); }
            int Int16slength = DecodeArrayLength(stream);
            if (Int16slength > -1) { decoded.Int16s = new short[Int16slength]; }
            for (int ii = 0; ii < Int16slength; ii++) { decoded.Int16s[ii] = DecodeInt16(stream); }
            int UInt16slength = DecodeArrayLength(stream);
            if (UInt16slength > -1) { decoded.UInt16s = new ushort[UInt16slength]; }
            for (int ii = 0; ii < UInt16slength; ii++) { decoded.UInt16s[ii] = DecodeUInt16(stream); }
            int Int32slength = DecodeArrayLength(stream);
            if (Int32slength > -1) { decoded.Int32s = new int[Int32slength]; }
            for (int ii = 0; ii < Int32slength; ii++) { decoded.Int32s[ii] = DecodeInt32(stream); }
            int UInt32slength = DecodeArrayLength(stream);
            if (UInt32slength > -1) { decoded.UInt32s = new uint[UInt32slength]; }
            for (int ii = 0; ii < UInt32slength; ii++) { decoded.UInt32s[ii] = DecodeUInt32(stream); }
            int Int64slength = DecodeArrayLength(stream);
            if (Int64slength > -1) { decoded.Int64s = new System.Int64[Int64slength]; }
            for (int ii = 0; ii < Int64slength; ii++) { decoded.Int64s[ii] = DecodeInt64(stream); }
            int UInt64slength = DecodeArrayLength(stream);
            if (UInt64slength > -1) { decoded.UInt64s = new System.UInt64[UInt64slength]; }
            for (int ii = 0; ii < UInt64slength; ii++) { decoded.UInt64s[ii] = DecodeUInt64(stream); }
            int Floatslength = DecodeArrayLength(stream);
            if (Floatslength > -1) { decoded.Floats = new float[Floatslength]; }
            for (int ii = 0; ii < Floatslength; ii++) { decoded.Floats[ii] = DecodeSingle(stream); }
            int Doublelength = DecodeArrayLength(stream);
            if (Doublelength > -1) { decoded.Doubles = new double[Doublelength]; }
            for (int ii = 0; ii < Doublelength; ii++) { decoded.Doubles[ii] = DecodeDouble(stream); }
            int Stringlength = DecodeArrayLength(stream);
            if (Stringlength > -1) { decoded.Strings = new string[Stringlength]; }
            // The bound check on the count only guarantees one byte per string; each string's own
            // length is handled inside DecodeString.
            for (int ii = 0; ii < Stringlength; ii++) { decoded.Strings[ii] = DecodeString(stream); }
            int DateTimelength = DecodeArrayLength(stream);
            if (DateTimelength > -1) { decoded.DateTimes = new System.DateTime[DateTimelength]; }
            for (int ii = 0; ii < DateTimelength; ii++) { decoded.DateTimes[ii] = DecodeDateTime(stream); }
            int Guidlength = DecodeArrayLength(stream);
            if (Guidlength > -1) { decoded.Guids = new System.Guid[Guidlength]; }
            for (int ii = 0; ii < Guidlength; ii++) { decoded.Guids[ii] = DecodeGuid(stream); }
            int ByteStringlength = DecodeArrayLength(stream);
            if (ByteStringlength > -1) { decoded.ByteStrings = new Opc.Types.ByteString[ByteStringlength]; }
            for (int ii = 0; ii < ByteStringlength; ii++) { decoded.ByteStrings[ii] = DecodeByteString(stream); }
            int XmlElementlength = DecodeArrayLength(stream);
            if (XmlElementlength > -1) { decoded.XmlElements = new Opc.Types.XmlElement[XmlElementlength]; }
            for (int ii = 0; ii < XmlElementlength; ii++) { decoded.XmlElements[ii] = DecodeXmlElement(stream); }
            int NodeIdlength = DecodeArrayLength(stream);
            if (NodeIdlength > -1) { decoded.NodeIds = new Opc.Types.NodeId[NodeIdlength]; }
            for (int ii = 0; ii < NodeIdlength; ii++) { decoded.NodeIds[ii] = DecodeNodeId(stream); }
            int ExpandedNodeIdlength = DecodeArrayLength(stream);
            if (ExpandedNodeIdlength > -1) { decoded.ExpandedNodeIds = new Opc.Types.ExpandedNodeId[ExpandedNodeIdlength]; }
            for (int ii = 0; ii < ExpandedNodeIdlength; ii++) { decoded.ExpandedNodeIds[ii] = DecodeExpandedNodeId(stream); }
            int StatusCodelength = DecodeArrayLength(stream);
            if (StatusCodelength > -1) { decoded.StatusCodes = new Opc.Types.StatusCodes[StatusCodelength]; }
            // Status codes are read as raw Int32 values and cast to the enum. The cast keeps any
            // numeric value, including one that names no member.
            for (int ii = 0; ii < StatusCodelength; ii++) { decoded.StatusCodes[ii] = (Opc.Types.StatusCodes)DecodeInt32(stream); }
            int DiagnosticInfolength = DecodeArrayLength(stream);
            if (DiagnosticInfolength > -1) { decoded.DiagnosticInfos = new Opc.Types.DiagnosticInfo[DiagnosticInfolength]; }
            for (int ii = 0; ii < DiagnosticInfolength; ii++) { decoded.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream); }
            int QualifiedNamelength = DecodeArrayLength(stream);
            if (QualifiedNamelength > -1) { decoded.QualifiedNames = new Opc.Types.QualifiedName[QualifiedNamelength]; }
            for (int ii = 0; ii < QualifiedNamelength; ii++) { decoded.QualifiedNames[ii] = DecodeQualifiedName(stream); }
            int LocalizedTextlength = DecodeArrayLength(stream);
            if (LocalizedTextlength > -1) { decoded.LocalizedTexts = new Opc.Types.LocalizedText[LocalizedTextlength]; }
            for (int ii = 0; ii < LocalizedTextlength; ii++) { decoded.LocalizedTexts[ii] = DecodeLocalizedText(stream); }
            int ExtensionObjectlength = DecodeArrayLength(stream);
            if (ExtensionObjectlength > -1) { decoded.ExtensionObjects = new Opc.Types.ExtensionObject[ExtensionObjectlength]; }
            for (int ii = 0; ii < ExtensionObjectlength; ii++) { decoded.ExtensionObjects[ii] = DecodeExtensionObject(stream); }
            int DataValuelength = DecodeArrayLength(stream);
            if (DataValuelength > -1) { decoded.DataValues = new Opc.Types.DataValue[DataValuelength]; }
            for (int ii = 0; ii < DataValuelength; ii++) { decoded.DataValues[ii] = DecodeDataValue(stream); }
            int Variantlength = DecodeArrayLength(stream);
            if (Variantlength > -1) { decoded.Variants = new Opc.Types.Variant[Variantlength]; }
            for (int ii = 0; ii < Variantlength; ii++) { decoded.Variants[ii] = DecodeVariant(stream); }
            int EnumeratedTypelength = DecodeArrayLength(stream);
            if (EnumeratedTypelength > -1) { decoded.EnumeratedValues = new Opc.Types.EnumeratedTestType[EnumeratedTypelength]; }
            // Enumerated values are read as Int32 and cast directly, like status codes, so a value
            // outside the declared members is kept as it is.
            for (int ii = 0; ii < EnumeratedTypelength; ii++) { decoded.EnumeratedValues[ii] = (Opc.Types.EnumeratedTestType)DecodeInt32(stream); }
            return decoded;

        } // DecodeArrayTestType

        // Encode RelativePathElement
        public static void EncodeRelativePathElement(Opc.Types.RelativePathElement obj, System.IO.Stream stream)
        {
            // A null argument is encoded as a default-constructed instance, so the decoder sees
            // ordinary field values and returns a non-null object rather than null.
            if (obj == null) { obj = new Opc.Types.RelativePathElement(); }
            // The stream carries no field tags. The order of reference type, inverse flag,
            // subtypes flag and target name must therefore match DecodeRelativePathElement
            // exactly.
            EncodeNodeId(obj.ReferenceTypeId, stream);
            EncodeBoolean(obj.IsInverse, stream);
            EncodeBoolean(obj.IncludeSubtypes, stream);
            EncodeQualifiedName(obj.TargetName, stream);
        } // EncodeRelativePathElement

        // Decode RelativePathElement
        public static Opc.Types.RelativePathElement DecodeRelativePathElement(System.IO.Stream stream)
        {
            // Reads the fields in the order EncodeRelativePathElement writes them. Each call
            // consumes only its own bytes, so one misplaced call shifts every later field.
            Opc.Types.RelativePathElement decodable = new Opc.Types.RelativePathElement();
            decodable.ReferenceTypeId = DecodeNodeId(stream);
            decodable.IsInverse = DecodeBoolean(stream);
            decodable.IncludeSubtypes = DecodeBoolean(stream);
            decodable.TargetName = DecodeQualifiedName(stream);
            return decodable;
        } // DecodeRelativePathElement

        // Encode RelativePath
        public static void EncodeRelativePath(Opc.Types.RelativePath obj, System.IO.Stream stream)
        {
            // A null path becomes a default path, and that path's Elements then decide between -1
            // and a counted list.
            if (obj == null) { obj = new Opc.Types.RelativePath(); }
            // A null element array is written as count -1, which DecodeRelativePath turns back
            // into a skipped allocation. An empty array writes 0 and decodes as an empty array.
            if (obj.Elements == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.Elements.Length, stream);
                // EncodeRelativePathElement replaces a null entry with a default element. A null
                // inside the array therefore still writes a full element and decodes as a non-null
                // one.
                for (int ii = 0; ii < obj.Elements.Length; ii++) { EncodeRelativePathElement((Opc.Types.RelativePathElement)obj.Elements[ii], stream); }
            }
        } // EncodeRelativePath

        // Decode RelativePath
        public static Opc.Types.RelativePath DecodeRelativePath(System.IO.Stream stream)
        {
            Opc.Types.RelativePath decoded = new Opc.Types.RelativePath();
            // Each element is a full RelativePathElement. A count of 3 therefore reads, three
            // times over, a node id, two booleans and a qualified name.
            int Elementslength = DecodeArrayLength(stream);
            if (Elementslength > -1) { decoded.Elements = new Opc.Types.RelativePathElement[Elementslength]; }
            for (int ii = 0; ii < Elementslength; ii++) { decoded.Elements[ii] = DecodeRelativePathElement(stream); }
            return decoded;

        } // DecodeRelativePath

        // Encode AttributeOperand
        public static void EncodeAttributeOperand(Opc.Types.AttributeOperand obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.AttributeOperand(); }
            EncodeNodeId(obj.NodeId, stream);
            EncodeString(obj.Alias, stream);
            // The relative path is written inline between the alias and the attribute id. Its
            // length varies with the number of path elements, so where AttributeId lands in the
            // stream depends on that number.
            EncodeRelativePath(obj.BrowsePath, stream);
            EncodeUInt32(obj.AttributeId, stream);
            EncodeString(obj.IndexRange, stream);
        } // EncodeAttributeOperand

        // Decode AttributeOperand
        public static Opc.Types.AttributeOperand DecodeAttributeOperand(System.IO.Stream stream)
        {
            // Decodes in the encoder's order. DecodeRelativePath reads its own count and elements,
            // so the stream is positioned at AttributeId when it returns.
            Opc.Types.AttributeOperand decodable = new Opc.Types.AttributeOperand();
            decodable.NodeId = DecodeNodeId(stream);
            decodable.Alias = DecodeString(stream);
            decodable.BrowsePath = DecodeRelativePath(stream);
            decodable.AttributeId = DecodeUInt32(stream);
            decodable.IndexRange = DecodeString(stream);
            return decodable;
        } // DecodeAttributeOperand

        // Encode BrowseDescription
        public static void EncodeBrowseDescription(Opc.Types.BrowseDescription obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.BrowseDescription(); }
            EncodeNodeId(obj.NodeId, stream);
            // BrowseDirection is written as its Int32 value and cast back by
            // DecodeBrowseDescription. The enum's numeric values are therefore what crosses the
            // wire, and renumbering its members would change the meaning of encoded data.
            EncodeInt32((int)obj.BrowseDirection, stream);
            EncodeNodeId(obj.ReferenceTypeId, stream);
            EncodeBoolean(obj.IncludeSubtypes, stream);
            // Both masks are written as raw 32-bit values with no validation, so any bit pattern
            // round-trips unchanged.
            EncodeUInt32(obj.NodeClassMask, stream);
            EncodeUInt32(obj.ResultMask, stream);
        } // EncodeBrowseDescription

        // Decode BrowseDescription
        public static Opc.Types.BrowseDescription DecodeBrowseDescription(System.IO.Stream stream)
        {
            // Reads the fields back in the encoder's six-step order and restores the direction by
            // casting the Int32.
            Opc.Types.BrowseDescription decodable = new Opc.Types.BrowseDescription();
            decodable.NodeId = DecodeNodeId(stream);
            decodable.BrowseDirection = (Opc.Types.BrowseDirection)DecodeInt32(stream);
            decodable.ReferenceTypeId = DecodeNodeId(stream);
            decodable.IncludeSubtypes = DecodeBoolean(stream);
            decodable.NodeClassMask = DecodeUInt32(stream);
            decodable.ResultMask = DecodeUInt32(stream);
            return decodable;
        } // DecodeBrowseDescription

        // Encode BrowseNextRequest
        public static void EncodeBrowseNextRequest(Opc.Types.BrowseNextRequest obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.BrowseNextRequest(); }
            // The request header comes first and is handed whole to EncodeRequestHeader; the
            // release flag and the continuation point array follow it.
            EncodeRequestHeader(obj.RequestHeader, stream);
            EncodeBoolean(obj.ReleaseContinuationPoints, stream);
            // A null continuation point list is written as -1. Otherwise the length is written,
            // then each point as a ByteString.
            if (obj.ContinuationPoints == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.ContinuationPoints.Length, stream);
                for (int ii = 0; ii < obj.ContinuationPoints.Length; ii++) { EncodeByteString((Opc.Types.ByteString)obj.ContinuationPoints[ii], stream); }
            }
        } // EncodeBrowseNextRequest

        // Decode BrowseNextRequest
        public static Opc.Types.BrowseNextRequest DecodeBrowseNextRequest(System.IO.Stream stream)
        {
            Opc.Types.BrowseNextRequest decoded = new Opc.Types.BrowseNextRequest();
            // Reading the header first leaves the stream at the release flag, matching the
            // encoder's layout.
            decoded.RequestHeader = DecodeRequestHeader(stream);
            decoded.ReleaseContinuationPoints = DecodeBoolean(stream);
            // A count of 2 yields a two-element ByteString array filled in stream order. A count
            // of -1 leaves ContinuationPoints as the constructor set it.
            int ContinuationPointslength = DecodeArrayLength(stream);
            if (ContinuationPointslength > -1) { decoded.ContinuationPoints = new Opc.Types.ByteString[ContinuationPointslength]; }
            for (int ii = 0; ii < ContinuationPointslength; ii++) { decoded.ContinuationPoints[ii] = DecodeByteString(stream); }
            return decoded;

        } // DecodeBrowseNextRequest

        // Encode ReferenceDescription
        public static void EncodeReferenceDescription(Opc.Types.ReferenceDescription obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.ReferenceDescription(); }
            // Writes seven fields in fixed order. The target NodeId and TypeDefinition use the
            // expanded node id encoding while the reference type uses the plain one, and
            // DecodeReferenceDescription must read the same forms at the same positions.
            EncodeNodeId(obj.ReferenceTypeId, stream);
            EncodeBoolean(obj.IsForward, stream);
            EncodeExpandedNodeId(obj.NodeId, stream);
            EncodeQualifiedName(obj.BrowseName, stream);
            EncodeLocalizedText(obj.DisplayName, stream);
            // NodeClass is written as its Int32 value and cast back on decode.
            EncodeInt32((int)obj.NodeClass, stream);
            EncodeExpandedNodeId(obj.TypeDefinition, stream);
        } // EncodeReferenceDescription

        // Decode ReferenceDescription
        public static Opc.Types.ReferenceDescription DecodeReferenceDescription(System.IO.Stream stream)
        {
            Opc.Types.ReferenceDescription decodable = new Opc.Types.ReferenceDescription();
            // Mirrors the encoder field by field, calling DecodeExpandedNodeId and DecodeNodeId at
            // the same positions as the encoder's matching calls.
            decodable.ReferenceTypeId = DecodeNodeId(stream);
            decodable.IsForward = DecodeBoolean(stream);
            decodable.NodeId = DecodeExpandedNodeId(stream);
            decodable.BrowseName = DecodeQualifiedName(stream);
            decodable.DisplayName = DecodeLocalizedText(stream);
            decodable.NodeClass = (Opc.Types.NodeClass)DecodeInt32(stream);
            decodable.TypeDefinition = DecodeExpandedNodeId(stream);
            return decodable;
        } // DecodeReferenceDescription

        // Encode BrowseResult
        public static void EncodeBrowseResult(Opc.Types.BrowseResult obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.BrowseResult(); }
            // Writes the status code, then the continuation point, then the reference list; the
            // status is cast to Int32 for writing.
            EncodeInt32((int)obj.StatusCode, stream);
            EncodeByteString(obj.ContinuationPoint, stream);
            // Null references write -1. Otherwise each ReferenceDescription is written in full,
            // and EncodeReferenceDescription turns a null entry into a default one.
            if (obj.References == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.References.Length, stream);
                for (int ii = 0; ii < obj.References.Length; ii++) { EncodeReferenceDescription((Opc.Types.ReferenceDescription)obj.References[ii], stream); }
            }
        } // EncodeBrowseResult

        // Decode BrowseResult
        public static Opc.Types.BrowseResult DecodeBrowseResult(System.IO.Stream stream)
        {
            Opc.Types.BrowseResult decoded = new Opc.Types.BrowseResult();
            // The status code is read as Int32 and cast back to StatusCodes, keeping any numeric
            // value.
            decoded.StatusCode = (Opc.Types.StatusCodes)DecodeInt32(stream);
            decoded.ContinuationPoint = DecodeByteString(stream);
            // The reference count here is nested inside one result, so it is read fresh for each
            // BrowseResult in an enclosing array.
            int Referenceslength = DecodeArrayLength(stream);
            if (Referenceslength > -1) { decoded.References = new Opc.Types.ReferenceDescription[Referenceslength]; }
            for (int ii = 0; ii < Referenceslength; ii++) { decoded.References[ii] = DecodeReferenceDescription(stream); }
            return decoded;

        } // DecodeBrowseResult

        // Encode BrowseNextResponse
        public static void EncodeBrowseNextResponse(Opc.Types.BrowseNextResponse obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.BrowseNextResponse(); }
            // Results and diagnostic infos are two independent arrays, each with its own count.
            // Nothing here requires their lengths to match.
            EncodeResponseHeader(obj.ResponseHeader, stream);
            if (obj.Results == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.Results.Length, stream);
                for (int ii = 0; ii < obj.Results.Length; ii++) { EncodeBrowseResult((Opc.Types.BrowseResult)obj.Results[ii], stream); }
            }
            // The second array's count is written straight after the last BrowseResult's bytes, so
            // a decoder reaches it only after every result has been fully read.
            if (obj.DiagnosticInfos == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.DiagnosticInfos.Length, stream);
                for (int ii = 0; ii < obj.DiagnosticInfos.Length; ii++) { EncodeDiagnosticInfo((Opc.Types.DiagnosticInfo)obj.DiagnosticInfos[ii], stream); }
            }
        } // EncodeBrowseNextResponse

        // Decode BrowseNextResponse
        public static Opc.Types.BrowseNextResponse DecodeBrowseNextResponse(System.IO.Stream stream)
        {
            Opc.Types.BrowseNextResponse decoded = new Opc.Types.BrowseNextResponse();
            decoded.ResponseHeader = DecodeResponseHeader(stream);
            // Each result nests its own reference array, so decoding goes two levels deep. For 2
            // results holding 3 and 0 references, the decoder reads count 2, then the first result
            // with its count 3 and three references, then the second result with its count 0. Only
            // after that does it read the diagnostic count.
            int Resultslength = DecodeArrayLength(stream);
            if (Resultslength > -1) { decoded.Results = new Opc.Types.BrowseResult[Resultslength]; }
            for (int ii = 0; ii < Resultslength; ii++) { decoded.Results[ii] = DecodeBrowseResult(stream); }
            // DiagnosticInfos is decoded on its own, and no check ties its length to the number of
            // results.
            int DiagnosticInfoslength = DecodeArrayLength(stream);
            if (DiagnosticInfoslength > -1) { decoded.DiagnosticInfos = new Opc.Types.DiagnosticInfo[DiagnosticInfoslength]; }
            for (int ii = 0; ii < DiagnosticInfoslength; ii++) { decoded.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream); }
            return decoded;

        } // DecodeBrowseNextResponse

        // Encode BrowsePath
        public static void EncodeBrowsePath(Opc.Types.BrowsePath obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.BrowsePath(); }
            // The starting node comes before the relative path. EncodeRelativePath writes a
            // default path when RelativePath is null.
            EncodeNodeId(obj.StartingNode, stream);
            EncodeRelativePath(obj.RelativePath, stream);
        } // EncodeBrowsePath

        // Decode BrowsePath
        public static Opc.Types.BrowsePath DecodeBrowsePath(System.IO.Stream stream)
        {
            Opc.Types.BrowsePath decodable = new Opc.Types.BrowsePath();
            // Reads the two parts back in the same order.
            decodable.StartingNode = DecodeNodeId(stream);
            decodable.RelativePath = DecodeRelativePath(stream);
            return decodable;
        } // DecodeBrowsePath

        // Encode BrowsePathTarget
        public static void EncodeBrowsePathTarget(Opc.Types.BrowsePathTarget obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.BrowsePathTarget(); }
            // The target id uses the expanded encoding and is followed by the remaining path index
            // as an unsigned 32-bit value.
            EncodeExpandedNodeId(obj.TargetId, stream);
            EncodeUInt32(obj.RemainingPathIndex, stream);
        } // EncodeBrowsePathTarget

        // Decode BrowsePathTarget
        public static Opc.Types.BrowsePathTarget DecodeBrowsePathTarget(System.IO.Stream stream)
        {
            Opc.Types.BrowsePathTarget decodable = new Opc.Types.BrowsePathTarget();
            // Decodes the target id and index in encoder order.
            decodable.TargetId = DecodeExpandedNodeId(stream);
            decodable.RemainingPathIndex = DecodeUInt32(stream);
            return decodable;
        } // DecodeBrowsePathTarget

        // Encode BrowsePathResult
        public static void EncodeBrowsePathResult(Opc.Types.BrowsePathResult obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.BrowsePathResult(); }
            // Writes the status code first, then the target list, with -1 standing for a null
            // list.
            EncodeInt32((int)obj.StatusCode, stream);
            if (obj.Targets == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.Targets.Length, stream);
                for (int ii = 0; ii < obj.Targets.Length; ii++) { EncodeBrowsePathTarget((Opc.Types.BrowsePathTarget)obj.Targets[ii], stream); }
            }
        } // EncodeBrowsePathResult

        // Decode BrowsePathResult
        public static Opc.Types.BrowsePathResult DecodeBrowsePathResult(System.IO.Stream stream)
        {
            Opc.Types.BrowsePathResult decoded = new Opc.Types.BrowsePathResult();
            // Status code first, then the counted targets, each decoded as an expanded node id and
            // an index.
            decoded.StatusCode = (Opc.Types.StatusCodes)DecodeInt32(stream);
            int Targetslength = DecodeArrayLength(stream);
            if (Targetslength > -1) { decoded.Targets = new Opc.Types.BrowsePathTarget[Targetslength]; }
            for (int ii = 0; ii < Targetslength; ii++) { decoded.Targets[ii] = DecodeBrowsePathTarget(stream); }
            return decoded;

        } // DecodeBrowsePathResult

        // Encode ViewDescription
        public static void EncodeViewDescription(Opc.Types.ViewDescription obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.ViewDescription(); }
            // Writes view id, timestamp and version in order; the timestamp's byte form is left to
            // EncodeDateTime.
            EncodeNodeId(obj.ViewId, stream);
            EncodeDateTime(obj.Timestamp, stream);
            EncodeUInt32(obj.ViewVersion, stream);
        } // EncodeViewDescription

        // Decode ViewDescription
        public static Opc.Types.ViewDescription DecodeViewDescription(System.IO.Stream stream)
        {
            Opc.Types.ViewDescription decodable = new Opc.Types.ViewDescription();
            // Reads the same three fields in the same order.
            decodable.ViewId = DecodeNodeId(stream);
            decodable.Timestamp = DecodeDateTime(stream);
            decodable.ViewVersion = DecodeUInt32(stream);
            return decodable;
        } // DecodeViewDescription

        // Encode BrowseRequest
        public static void EncodeBrowseRequest(Opc.Types.BrowseRequest obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.BrowseRequest(); }
            // Writes the header, view, reference limit and node list in that order.
            // EncodeViewDescription writes a default view when View is null, so the view's bytes
            // are always present.
            EncodeRequestHeader(obj.RequestHeader, stream);
            EncodeViewDescription(obj.View, stream);
            // The per-node reference limit is written unchanged, and nothing here interprets it.
            EncodeUInt32(obj.RequestedMaxReferencesPerNode, stream);
            if (obj.NodesToBrowse == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.NodesToBrowse.Length, stream);
                for (int ii = 0; ii < obj.NodesToBrowse.Length; ii++) { EncodeBrowseDescription((Opc.Types.BrowseDescription)obj.NodesToBrowse[ii], stream); }
            }
        } // EncodeBrowseRequest

        // Decode BrowseRequest
        public static Opc.Types.BrowseRequest DecodeBrowseRequest(System.IO.Stream stream)
        {
            Opc.Types.BrowseRequest decoded = new Opc.Types.BrowseRequest();
            // Header and view are nested decodes in fixed order. Once both return, the stream sits
            // at the 32-bit reference limit.
            decoded.RequestHeader = DecodeRequestHeader(stream);
            decoded.View = DecodeViewDescription(stream);
            decoded.RequestedMaxReferencesPerNode = DecodeUInt32(stream);
            // Each BrowseDescription has a variable byte length because its node ids are decoded
            // by DecodeNodeId. The list can therefore only be walked element by element.
            int NodesToBrowselength = DecodeArrayLength(stream);
            if (NodesToBrowselength > -1) { decoded.NodesToBrowse = new Opc.Types.BrowseDescription[NodesToBrowselength]; }
            for (int ii = 0; ii < NodesToBrowselength; ii++) { decoded.NodesToBrowse[ii] = DecodeBrowseDescription(stream); }
            return decoded;

        } // DecodeBrowseRequest

        // Encode BrowseResponse
        public static void EncodeBrowseResponse(Opc.Types.BrowseResponse obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.BrowseResponse(); }
            // Uses the same layout as EncodeBrowseNextResponse: header, result array, then
            // diagnostic array.
            EncodeResponseHeader(obj.ResponseHeader, stream);
            if (obj.Results == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.Results.Length, stream);
                for (int ii = 0; ii < obj.Results.Length; ii++) { EncodeBrowseResult((Opc.Types.BrowseResult)obj.Results[ii], stream); }
            }
            if (obj.DiagnosticInfos == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.DiagnosticInfos.Length, stream);
                for (int ii = 0; ii < obj.DiagnosticInfos.Length; ii++) { EncodeDiagnosticInfo((Opc.Types.DiagnosticInfo)obj.DiagnosticInfos[ii], stream); }
            }
        } // EncodeBrowseResponse

        // Decode BrowseResponse
        public static Opc.Types.BrowseResponse DecodeBrowseResponse(System.IO.Stream stream)
        {
            Opc.Types.BrowseResponse decoded = new Opc.Types.BrowseResponse();
            // Mirrors DecodeBrowseNextResponse, but each response type has its own pair. A layout
            // change to one type must be made in that type's encoder and decoder.
            decoded.ResponseHeader = DecodeResponseHeader(stream);
            int Resultslength = DecodeArrayLength(stream);
            if (Resultslength > -1) { decoded.Results = new Opc.Types.BrowseResult[Resultslength]; }
            for (int ii = 0; ii < Resultslength; ii++) { decoded.Results[ii] = DecodeBrowseResult(stream); }
            int DiagnosticInfoslength = DecodeArrayLength(stream);
            if (DiagnosticInfoslength > -1) { decoded.DiagnosticInfos = new Opc.Types.DiagnosticInfo[DiagnosticInfoslength]; }
            for (int ii = 0; ii < DiagnosticInfoslength; ii++) { decoded.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream); }
            return decoded;

        } // DecodeBrowseResponse

        // Encode BuildInfo
        public static void EncodeBuildInfo(Opc.Types.BuildInfo obj, System.IO.Stream stream)
        {
            // Writes five strings, then the build date, all in strict order; how a null string is
            // written is left to EncodeString.
            if (obj == null) { obj = new Opc.Types.BuildInfo(); }
            EncodeString(obj.ProductName, stream);
            EncodeString(obj.ProductUri, stream);
            EncodeString(obj.ManufacturerName, stream);
            EncodeString(obj.SoftwareVersion, stream);
            EncodeString(obj.BuildNumber, stream);
            EncodeDateTime(obj.BuildDate, stream);
        } // EncodeBuildInfo

        // Decode BuildInfo
        public static Opc.Types.BuildInfo DecodeBuildInfo(System.IO.Stream stream)
        {
            Opc.Types.BuildInfo decodable = new Opc.Types.BuildInfo();
            // Reads the five strings and the date in the encoder's order.
            decodable.ProductName = DecodeString(stream);
            decodable.ProductUri = DecodeString(stream);
            decodable.ManufacturerName = DecodeString(stream);
            decodable.SoftwareVersion = DecodeString(stream);
            decodable.BuildNumber = DecodeString(stream);
            decodable.BuildDate = DecodeDateTime(stream);
            return decodable;
        } // DecodeBuildInfo

        // Encode CallMethodRequest
        public static void EncodeCallMethodRequest(Opc.Types.CallMethodRequest obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.CallMethodRequest(); }
            // The object id comes before the method id. Both are plain node ids, so swapping the
            // two calls would still decode but would exchange their values.
            EncodeNodeId(obj.ObjectId, stream);
            EncodeNodeId(obj.MethodId, stream);
            // Input arguments are written as a Variant array, with -1 for null.
            if (obj.InputArguments == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.InputArguments.Length, stream);
                for (int ii = 0; ii < obj.InputArguments.Length; ii++) { EncodeVariant((Opc.Types.Variant)obj.InputArguments[ii], stream); }
            }
        } // EncodeCallMethodRequest

        // Decode CallMethodRequest
        public static Opc.Types.CallMethodRequest DecodeCallMethodRequest(System.IO.Stream stream)
        {
            Opc.Types.CallMethodRequest decoded = new Opc.Types.CallMethodRequest();
            decoded.ObjectId = DecodeNodeId(stream);
            decoded.MethodId = DecodeNodeId(stream);
            // Each argument is a Variant read by DecodeVariant. The count check only ensures one
            // byte per argument.
            int InputArgumentslength = DecodeArrayLength(stream);
            if (InputArgumentslength > -1) { decoded.InputArguments = new Opc.Types.Variant[InputArgumentslength]; }
            for (int ii = 0; ii < InputArgumentslength; ii++) { decoded.InputArguments[ii] = DecodeVariant(stream); }
            return decoded;

        } // DecodeCallMethodRequest

        // Encode CallMethodResult
        public static void EncodeCallMethodResult(Opc.Types.CallMethodResult obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.CallMethodResult(); }
            // Three arrays follow the status code: per-argument status codes, their diagnostics,
            // and the output arguments, each with its own count.
            EncodeInt32((int)obj.StatusCode, stream);
            if (obj.InputArgumentResults == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.InputArgumentResults.Length, stream);
                // Per-argument status codes are written as plain Int32 values, the same form as
                // the single StatusCode field above.
                for (int ii = 0; ii < obj.InputArgumentResults.Length; ii++) { EncodeInt32((int)obj.InputArgumentResults[ii], stream); }
            }
            if (obj.InputArgumentDiagnosticInfos == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.InputArgumentDiagnosticInfos.Length, stream);
                for (int ii = 0; ii < obj.InputArgumentDiagnosticInfos.Length; ii++) { EncodeDiagnosticInfo((Opc.Types.DiagnosticInfo)obj.InputArgumentDiagnosticInfos[ii], stream); }
            }
            // Output arguments come last and reuse the Variant encoding of the call's input
            // arguments.
            if (obj.OutputArguments == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.OutputArguments.Length, stream);
                for (int ii = 0; ii < obj.OutputArguments.Length; ii++) { EncodeVariant((Opc.Types.Variant)obj.OutputArguments[ii], stream); }
            }
        } // EncodeCallMethodResult

        // Decode CallMethodResult
        public static Opc.Types.CallMethodResult DecodeCallMethodResult(System.IO.Stream stream)
        {
            Opc.Types.CallMethodResult decoded = new Opc.Types.CallMethodResult();
            // Reads the three arrays in the encoder's order. A wrong count in any one of them
            // shifts all the bytes read after it.
            decoded.StatusCode = (Opc.Types.StatusCodes)DecodeInt32(stream);
            int InputArgumentResultslength = DecodeArrayLength(stream);
            if (InputArgumentResultslength > -1) { decoded.InputArgumentResults = new Opc.Types.StatusCodes[InputArgumentResultslength]; }
            // Each input argument result is an Int32 cast back to StatusCodes.
            for (int ii = 0; ii < InputArgumentResultslength; ii++) { decoded.InputArgumentResults[ii] = (Opc.Types.StatusCodes)DecodeInt32(stream); }
            int InputArgumentDiagnosticInfoslength = DecodeArrayLength(stream);
            if (InputArgumentDiagnosticInfoslength > -1) { decoded.InputArgumentDiagnosticInfos = new Opc.Types.DiagnosticInfo[InputArgumentDiagnosticInfoslength]; }
            for (int ii = 0; ii < InputArgumentDiagnosticInfoslength; ii++) { decoded.InputArgumentDiagnosticInfos[ii] = DecodeDiagnosticInfo(stream); }
            int OutputArgumentslength = DecodeArrayLength(stream);
            if (OutputArgumentslength > -1) { decoded.OutputArguments = new Opc.Types.Variant[OutputArgumentslength]; }
            for (int ii = 0; ii < OutputArgumentslength; ii++) { decoded.OutputArguments[ii] = DecodeVariant(stream); }
            return decoded;

        } // DecodeCallMethodResult

        // Encode CallRequest
        public static void EncodeCallRequest(Opc.Types.CallRequest obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.CallRequest(); }
            // Writes the header, then the methods to call. Each entry is a CallMethodRequest with
            // its own nested argument array.
            EncodeRequestHeader(obj.RequestHeader, stream);
            if (obj.MethodsToCall == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.MethodsToCall.Length, stream);
                // EncodeCallMethodRequest writes a null entry in MethodsToCall as a default
                // request with null ids and a -1 argument count.
                for (int ii = 0; ii < obj.MethodsToCall.Length; ii++) { EncodeCallMethodRequest((Opc.Types.CallMethodRequest)obj.MethodsToCall[ii], stream); }
            }
        } // EncodeCallRequest

        // Decode CallRequest
        public static Opc.Types.CallRequest DecodeCallRequest(System.IO.Stream stream)
        {
            Opc.Types.CallRequest decoded = new Opc.Types.CallRequest();
            decoded.RequestHeader = DecodeRequestHeader(stream);
            // Each method request read here nests a Variant array with its own count and bound
            // check.
            int MethodsToCalllength = DecodeArrayLength(stream);
            if (MethodsToCalllength > -1) { decoded.MethodsToCall = new Opc.Types.CallMethodRequest[MethodsToCalllength]; }
            for (int ii = 0; ii < MethodsToCalllength; ii++) { decoded.MethodsToCall[ii] = DecodeCallMethodRequest(stream); }
            return decoded;

        } // DecodeCallRequest

        // Encode CallResponse
        public static void EncodeCallResponse(Opc.Types.CallResponse obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.CallResponse(); }
            // Same header, results and diagnostics layout as the browse responses, but the
            // elements are CallMethodResult.
            EncodeResponseHeader(obj.ResponseHeader, stream);
            if (obj.Results == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.Results.Length, stream);
                for (int ii = 0; ii < obj.Results.Length; ii++) { EncodeCallMethodResult((Opc.Types.CallMethodResult)obj.Results[ii], stream); }
            }
            if (obj.DiagnosticInfos == null) { EncodeInt32(-1, stream); }
            else
            {
                EncodeInt32(obj.DiagnosticInfos.Length, stream);
                for (int ii = 0; ii < obj.DiagnosticInfos.Length; ii++) { EncodeDiagnosticInfo((Opc.Types.DiagnosticInfo)obj.DiagnosticInfos[ii], stream); }
            }
        } // EncodeCallResponse

        // Decode CallResponse
        public static Opc.Types.CallResponse DecodeCallResponse(System.IO.Stream stream)
        {
            Opc.Types.CallResponse decoded = new Opc.Types.CallResponse();
            decoded.ResponseHeader = DecodeResponseHeader(stream);
            // Each result carries three nested arrays. A count of 2 therefore leads to six further
            // counts before the diagnostic count is read.
            int Resultslength = DecodeArrayLength(stream);
            if (Resultslength > -1) { decoded.Results = new Opc.Types.CallMethodResult[Resultslength]; }
            for (int ii = 0; ii < Resultslength; ii++) { decoded.Results[ii] = DecodeCallMethodResult(stream); }
            int DiagnosticInfoslength = DecodeArrayLength(stream);
            if (DiagnosticInfoslength > -1) { decoded.DiagnosticInfos = new Opc.Types.DiagnosticInfo[DiagnosticInfoslength]; }
            for (int ii = 0; ii < DiagnosticInfoslength; ii++) { decoded.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream); }
            return decoded;

        } // DecodeCallResponse

        // Encode CancelRequest
        public static void EncodeCancelRequest(Opc.Types.CancelRequest obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.CancelRequest(); }
            // Writes the header, then the handle of the request to cancel as an unsigned 32-bit
            // value.
            EncodeRequestHeader(obj.RequestHeader, stream);
            EncodeUInt32(obj.RequestHandle, stream);
        } // EncodeCancelRequest

        // Decode CancelRequest
        public static Opc.Types.CancelRequest DecodeCancelRequest(System.IO.Stream stream)
        {
            Opc.Types.CancelRequest decodable = new Opc.Types.CancelRequest();
            // Reads the header, then the handle.
            decodable.RequestHeader = DecodeRequestHeader(stream);
            decodable.RequestHandle = DecodeUInt32(stream);
            return decodable;
        } // DecodeCancelRequest

        // Encode CancelResponse
        public static void EncodeCancelResponse(Opc.Types.CancelResponse obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.CancelResponse(); }
            // Writes the header, then the cancel count as an unsigned 32-bit value.
            EncodeResponseHeader(obj.ResponseHeader, stream);
            EncodeUInt32(obj.CancelCount, stream);
        } // EncodeCancelResponse

        // Decode CancelResponse
        public static Opc.Types.CancelResponse DecodeCancelResponse(System.IO.Stream stream)
        {
            Opc.Types.CancelResponse decodable = new Opc.Types.CancelResponse();
            decodable.ResponseHeader = DecodeResponseHeader(stream);
            decodable.CancelCount = DecodeUInt32(stream);
            return decodable;
        } // DecodeCancelResponse

        // Encode ChannelSecurityToken
        public static void EncodeChannelSecurityToken(Opc.Types.ChannelSecurityToken obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.ChannelSecurityToken(); }
            // Writes four fields: channel id, token id, creation time and revised lifetime. The
            // ids and the lifetime are unsigned 32-bit values written unchanged.
            EncodeUInt32(obj.ChannelId, stream);
            EncodeUInt32(obj.TokenId, stream);
            EncodeDateTime(obj.CreatedAt, stream);
            EncodeUInt32(obj.RevisedLifetime, stream);
        } // EncodeChannelSecurityToken

        // Decode ChannelSecurityToken
        public static Opc.Types.ChannelSecurityToken DecodeChannelSecurityToken(System.IO.Stream stream)
        {
            Opc.Types.ChannelSecurityToken decodable = new Opc.Types.ChannelSecurityToken();
            // Decodes the four fields in encoder order.
            decodable.ChannelId = DecodeUInt32(stream);
            decodable.TokenId = DecodeUInt32(stream);
            decodable.CreatedAt = DecodeDateTime(stream);
            decodable.RevisedLifetime = DecodeUInt32(stream);
            return decodable;
        } // DecodeChannelSecurityToken

        // Encode CloseSecureChannelRequest
        public static void EncodeCloseSecureChannelRequest(Opc.Types.CloseSecureChannelRequest obj, System.IO.Stream stream)
        {
            if (obj == null) { obj = new Opc.Types.CloseSecureChannelRequest(); }
            // The request carries only its header, so its encoding is exactly the header's bytes.
            EncodeRequestHeader(obj.RequestHeader, stream);
        } // EncodeCloseSecureChannelRequest

        // Encode CloseSecureChannelRequest to a buffer using a stream
        public static void EncodeCloseSecureChannelRequest(Opc.Types.CloseSecureChannelRequest obj, byte[] buffer, ref int offset)
        {
            // The stream views buffer from offset to its end, and its Position starts at 0 at
            // offset, not at the start of the array. A MemoryStream built over an existing array
            // cannot grow, so writing past the buffer's end throws NotSupportedException instead
            // of reallocating.
            var stream = new System.IO.MemoryStream(buffer, offset, buffer.Length - offset, true);
            // This overload repeats the stream overload's body instead of calling it. Both must
            // write the same bytes, so a change to one needs the same change in the other.
            if (obj == null) { obj = new Opc.Types.CloseSecureChannelRequest(); }
            EncodeRequestHeader(obj.RequestHeader, stream);
            // Position counts the bytes written within the window, so adding it moves the caller's
            // offset past the encoded request. With offset 16 and a 20-byte header, offset becomes
            // 36, where the next value can be written.
            offset += (int)stream.Position;
        } // EncodeCloseSecureChannelRequest

        // Decode CloseSecureChannelRequest from a buffer using a stream
        public static Opc.Types.CloseSecureChannelRequest DecodeCloseSecureChannelRequest(byte[] buffer, ref int offset)
        {
            // Wraps the remaining bytes in a seekable stream, so any count that passes through
            // DecodeArrayLength during this decode is bounded by the end of buffer.
            var stream = new System.IO.MemoryStream(buffer, offset, buffer.Length - offset, true);
            // Delegates to the stream overload, so both overloads read the same layout.
            Opc.Types.CloseSecureChannelRequest decodable = DecodeCloseSecureChannelRequest(stream);
            // Advances the caller's offset by exactly the bytes consumed. If decoding throws, this
            // line is never reached and offset stays unchanged.
            offset += (int)stream.Position;
            return decodable;
        } // DecodeCloseSecureChannelRequest

        // Decode CloseSecureChannelRequest
        public static Opc.Types.CloseSecureChannelRequest DecodeCloseSecureChannelRequest(System.IO.Stream stream)
        {
            // Only the request header is read; no other field follows it in the stream.
            Opc.Types.CloseSecureChannelRequest decodable = new Opc.Types.CloseSecureChannelRequest();
            decodable.RequestHeader = DecodeRequestHeader(stream);
            return decodable;
        } // DecodeCloseSecureChannelRequest

    } // Serialize
} // Opc.Serializing

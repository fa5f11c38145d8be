/*
 * Binary encode/decode pairs for a set of service messages and structures, written field by field
 * onto a plain Stream with no tags, names or lengths around each record. Each Encode method writes
 * its fields in a fixed order by calling the primitive and nested encoders, and the matching
 * Decode method reads them back in exactly that order. So the two halves of a pair must list the
 * same fields in the same sequence, or every later read is misaligned. Arrays get an Int32 count
 * first, with -1 for null, and decoders pass each count through CheckArrayLength before
 * allocating. Enumerations and status codes go on the wire as Int32.
 */
namespace Opc.Serializing
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Text;

	public partial class Serialize
    {
        #region Specific Object Encoding/Decoding Routines
        /// <summary>
        /// Writes only the response header, so this record takes exactly as much of the stream as
        /// EncodeResponseHeader writes.
        /// </summary>
        public static void EncodeCloseSecureChannelResponse(Opc.Types.CloseSecureChannelResponse obj, Stream stream) {
	        // A null message is not written as a null marker: it is swapped for a freshly
	        // constructed instance, so the stream gets that instance's default field values and
	        // decoding returns a non-null object. Every encoder below repeats this step.
	        if (obj == null) obj = new Opc.Types.CloseSecureChannelResponse();
EncodeResponseHeader(obj.ResponseHeader, stream);
}
/// <summary>
/// Reads the one header field; the counterpart of EncodeCloseSecureChannelResponse.
/// </summary>
public static Opc.Types.CloseSecureChannelResponse DecodeCloseSecureChannelResponse(Stream stream) {
	        // The object initializer's assignments run top to bottom, so the stream is read in the
	        // same order as the encoder wrote it.
	        return new Opc.Types.CloseSecureChannelResponse()
	        {
	
            ResponseHeader = DecodeResponseHeader(stream),
            };
}
/// <summary>
/// Header first, then the DeleteSubscriptions flag; DecodeCloseSessionRequest reads them in that
/// order.
/// </summary>
public static void EncodeCloseSessionRequest(Opc.Types.CloseSessionRequest obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.CloseSessionRequest();
EncodeRequestHeader(obj.RequestHeader, stream);
EncodeBoolean(obj.DeleteSubscriptions, stream);
}
/// <summary>
/// Each property decoder in the initializer consumes its bytes before the next starts, so the order
/// of RequestHeader and DeleteSubscriptions here is the wire order.
/// </summary>
public static Opc.Types.CloseSessionRequest DecodeCloseSessionRequest(Stream stream) {
	        return new Opc.Types.CloseSessionRequest()
	        {
	
            RequestHeader = DecodeRequestHeader(stream),
            DeleteSubscriptions = DecodeBoolean(stream),
            };
}
/// <summary>
/// Same shape as the secure-channel close response: a response header and nothing else.
/// </summary>
public static void EncodeCloseSessionResponse(Opc.Types.CloseSessionResponse obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.CloseSessionResponse();
EncodeResponseHeader(obj.ResponseHeader, stream);
}
public static Opc.Types.CloseSessionResponse DecodeCloseSessionResponse(Stream stream) {
	        return new Opc.Types.CloseSessionResponse()
	        {
	
            ResponseHeader = DecodeResponseHeader(stream),
            };
}
/// <summary>
/// Writes twenty-five scalar fields in a fixed sequence that DecodeScalarTestType mirrors. Adding,
/// removing or reordering a line here needs the same change in the decoder.
/// </summary>
public static void EncodeScalarTestType(Opc.Types.ScalarTestType obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.ScalarTestType();
EncodeBoolean(obj.Boolean, stream);
EncodeSByte(obj.SByte, stream);
EncodeByte(obj.Byte, stream);
EncodeInt16(obj.Int16, stream);
EncodeUInt16(obj.UInt16, stream);
EncodeInt32(obj.Int32, stream);
EncodeUInt32(obj.UInt32, stream);
EncodeInt64(obj.Int64, stream);
EncodeUInt64(obj.UInt64, stream);
// The Float property is written with the Single encoder, and DecodeSingle reads it back.
EncodeSingle(obj.Float, stream);
EncodeDouble(obj.Double, stream);
EncodeString(obj.String, stream);
EncodeDateTime(obj.DateTime, stream);
EncodeGuid(obj.Guid, stream);
EncodeByteString(obj.ByteString, stream);
EncodeXmlElement(obj.XmlElement, stream);
EncodeNodeId(obj.NodeId, stream);
EncodeExpandedNodeId(obj.ExpandedNodeId, stream);
// The status code is cast to int and written as a signed Int32 rather than through a dedicated
// status encoder.
EncodeInt32((int)obj.StatusCode, stream);
EncodeDiagnosticInfo(obj.DiagnosticInfo, stream);
EncodeQualifiedName(obj.QualifiedName, stream);
EncodeLocalizedText(obj.LocalizedText, stream);
EncodeExtensionObject(obj.ExtensionObject, stream);
EncodeDataValue(obj.DataValue, stream);
// The enumerated field is stored as its underlying int value.
EncodeInt32((int)obj.EnumeratedValue, stream);
}
/// <summary>
/// Reads the fields in the same sequence as EncodeScalarTestType. The casts back to StatusCodes and
/// EnumeratedTestType turn any Int32 into the enum type, including values that match no named
/// member.
/// </summary>
public static Opc.Types.ScalarTestType DecodeScalarTestType(Stream stream) {
	        return new Opc.Types.ScalarTestType()
	        {
	
            Boolean = DecodeBoolean(stream),
SByte = DecodeSByte(stream),
Byte = DecodeByte(stream),
Int16 = DecodeInt16(stream),
UInt16 = DecodeUInt16(stream),
Int32 = DecodeInt32(stream),
UInt32 = DecodeUInt32(stream),
Int64 = DecodeInt64(stream),
UInt64 = DecodeUInt64(stream),
Float = DecodeSingle(stream),
Double = DecodeDouble(stream),
String = DecodeString(stream),
DateTime = DecodeDateTime(stream),
Guid = DecodeGuid(stream),
ByteString = DecodeByteString(stream),
XmlElement = DecodeXmlElement(stream),
NodeId = DecodeNodeId(stream),
ExpandedNodeId = DecodeExpandedNodeId(stream),
StatusCode = (Opc.Types.StatusCodes)DecodeInt32(stream),
DiagnosticInfo = DecodeDiagnosticInfo(stream),
QualifiedName = DecodeQualifiedName(stream),
LocalizedText = DecodeLocalizedText(stream),
ExtensionObject = DecodeExtensionObject(stream),
DataValue = DecodeDataValue(stream),
EnumeratedValue = (Opc.Types.EnumeratedTestType)DecodeInt32(stream),
            };
}
/// <summary>
/// A composite is the scalar record followed directly by the array record, with no separator, so
/// both nested encoders must consume exactly what their decoders read.
/// </summary>
public static void EncodeCompositeTestType(Opc.Types.CompositeTestType obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.CompositeTestType();
EncodeScalarTestType(obj.Field1, stream);
EncodeArrayTestType(obj.Field2, stream);
}
/// <summary>
/// Field1 must be decoded before Field2 because the initializer order is the stream order.
/// </summary>
public static Opc.Types.CompositeTestType DecodeCompositeTestType(Stream stream) {
	        return new Opc.Types.CompositeTestType()
	        {
	
            Field1 = DecodeScalarTestType(stream),
Field2 = DecodeArrayTestType(stream),
            };
}
/// <summary>
/// The operator goes first as Int32, then a counted list of extension objects. For two operands the
/// stream holds the operator, the count 2, and then the two encoded objects.
/// </summary>
public static void EncodeContentFilterElement(Opc.Types.ContentFilterElement obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.ContentFilterElement();
EncodeInt32((int)obj.FilterOperator, stream);
// A null array writes only the count -1 and no elements. An empty array writes 0, so the decoder
// can tell null from empty.
if (obj.FilterOperands == null) { EncodeInt32(-1, stream); }
else
{
// The loop below writes one EncodeExtensionObject call per slot, so the count always matches the
// number of elements that follow.
EncodeInt32((int)obj.FilterOperands.Length, stream);
for (int ii = 0; ii < obj.FilterOperands.Length; ii++)
        EncodeExtensionObject(obj.FilterOperands[ii], stream);
}
}
/// <summary>
/// Built with explicit statements instead of an initializer because the array allocation depends on
/// the decoded count.
/// </summary>
public static Opc.Types.ContentFilterElement DecodeContentFilterElement(Stream stream) {
	        Opc.Types.ContentFilterElement obj = new Opc.Types.ContentFilterElement();
	        // The operator is read before the count, matching the encoder.
	        obj.FilterOperator = (Opc.Types.FilterOperator)DecodeInt32(stream);
// The raw count goes through CheckArrayLength before it is used for allocation or as a loop bound.
int n1 = CheckArrayLength(DecodeInt32(stream), stream);
// Only a count of zero or more allocates the array. With -1 the FilterOperands property is left as
// the constructor set it, and the loop below runs zero times.
if (n1 >= 0)
{
        obj.FilterOperands = new Opc.Types.ExtensionObject[n1];
}
// With n1 equal to 0 an empty array is kept and nothing more is read. With n1 equal to 3 three
// extension objects are read in order.
for (int ii = 0; ii < n1; ii++)
        obj.FilterOperands[ii] = DecodeExtensionObject(stream);
	        return obj;
}
/// <summary>
/// The filter is only a counted list of elements, each written by EncodeContentFilterElement. A
/// null entry inside the list is written as a default element, because that encoder replaces null
/// with a new instance.
/// </summary>
public static void EncodeContentFilter(Opc.Types.ContentFilter obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.ContentFilter();
if (obj.Elements == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.Elements.Length, stream);
for (int ii = 0; ii < obj.Elements.Length; ii++)
        EncodeContentFilterElement(obj.Elements[ii], stream);
}
}
/// <summary>
/// Mirrors EncodeContentFilter: count, then that many elements, each of which carries its own
/// operator and operand array.
/// </summary>
public static Opc.Types.ContentFilter DecodeContentFilter(Stream stream) {
	        Opc.Types.ContentFilter obj = new Opc.Types.ContentFilter();
int n1 = CheckArrayLength(DecodeInt32(stream), stream);
if (n1 >= 0)
{
        obj.Elements = new Opc.Types.ContentFilterElement[n1];
}
for (int ii = 0; ii < n1; ii++)
        obj.Elements[ii] = DecodeContentFilterElement(stream);
	        return obj;
}
/// <summary>
/// Three parts in order: the element status code as Int32, a counted list of operand status codes,
/// and a counted list of operand diagnostics. Each list uses -1 for null.
/// </summary>
public static void EncodeContentFilterElementResult(Opc.Types.ContentFilterElementResult obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.ContentFilterElementResult();
EncodeInt32((int)obj.StatusCode, stream);
if (obj.OperandStatusCodes == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.OperandStatusCodes.Length, stream);
// Each operand status code is written as a single Int32, the same form used for scalar status
// codes.
for (int ii = 0; ii < obj.OperandStatusCodes.Length; ii++)
        EncodeInt32((int)obj.OperandStatusCodes[ii], stream);
}
// The second list starts right after the last status code, so its count can only be found after
// the first list has been fully read.
if (obj.OperandDiagnosticInfos == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.OperandDiagnosticInfos.Length, stream);
for (int ii = 0; ii < obj.OperandDiagnosticInfos.Length; ii++)
        EncodeDiagnosticInfo(obj.OperandDiagnosticInfos[ii], stream);
}
}
/// <summary>
/// Reads the status, then the two counted lists. Each count is checked with CheckArrayLength and
/// each array is allocated only when the count is non-negative.
/// </summary>
public static Opc.Types.ContentFilterElementResult DecodeContentFilterElementResult(Stream stream) {
	        Opc.Types.ContentFilterElementResult obj = new Opc.Types.ContentFilterElementResult();
	        obj.StatusCode = (Opc.Types.StatusCodes)DecodeInt32(stream);
// n2 bounds the status-code list. A count of 2, for instance, reads two Int32 values before the
// next count.
int n2 = CheckArrayLength(DecodeInt32(stream), stream);
if (n2 >= 0)
{
        obj.OperandStatusCodes = new Opc.Types.StatusCodes[n2];
}
for (int ii = 0; ii < n2; ii++)
        obj.OperandStatusCodes[ii] = (Opc.Types.StatusCodes)DecodeInt32(stream);
// n3 is read only after all n2 status codes have been consumed, which is why the loops cannot be
// merged or reordered.
int n3 = CheckArrayLength(DecodeInt32(stream), stream);
if (n3 >= 0)
{
        obj.OperandDiagnosticInfos = new Opc.Types.DiagnosticInfo[n3];
}
for (int ii = 0; ii < n3; ii++)
        obj.OperandDiagnosticInfos[ii] = DecodeDiagnosticInfo(stream);
	        return obj;
}
/// <summary>
/// Two independent counted lists, element results and then element diagnostics, with no field
/// between them.
/// </summary>
public static void EncodeContentFilterResult(Opc.Types.ContentFilterResult obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.ContentFilterResult();
if (obj.ElementResults == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.ElementResults.Length, stream);
for (int ii = 0; ii < obj.ElementResults.Length; ii++)
        EncodeContentFilterElementResult(obj.ElementResults[ii], stream);
}
// A null ElementDiagnosticInfos still writes -1, so the decoder always finds a second count even
// when the list is missing.
if (obj.ElementDiagnosticInfos == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.ElementDiagnosticInfos.Length, stream);
for (int ii = 0; ii < obj.ElementDiagnosticInfos.Length; ii++)
        EncodeDiagnosticInfo(obj.ElementDiagnosticInfos[ii], stream);
}
}
/// <summary>
/// Reads the element results before the diagnostics. A -1 count for either list skips its
/// allocation and its loop.
/// </summary>
public static Opc.Types.ContentFilterResult DecodeContentFilterResult(Stream stream) {
	        Opc.Types.ContentFilterResult obj = new Opc.Types.ContentFilterResult();
int n1 = CheckArrayLength(DecodeInt32(stream), stream);
if (n1 >= 0)
{
        obj.ElementResults = new Opc.Types.ContentFilterElementResult[n1];
}
for (int ii = 0; ii < n1; ii++)
        obj.ElementResults[ii] = DecodeContentFilterElementResult(stream);
// The diagnostics count follows the last element result. Any mismatch in how
// ContentFilterElementResult is encoded and decoded would shift this read.
int n2 = CheckArrayLength(DecodeInt32(stream), stream);
if (n2 >= 0)
{
        obj.ElementDiagnosticInfos = new Opc.Types.DiagnosticInfo[n2];
}
for (int ii = 0; ii < n2; ii++)
        obj.ElementDiagnosticInfos[ii] = DecodeDiagnosticInfo(stream);
	        return obj;
}
/// <summary>
/// The node id, the attribute id as UInt32, the index range string and the data-encoding qualified
/// name are written in that order.
/// </summary>
public static void EncodeReadValueId(Opc.Types.ReadValueId obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.ReadValueId();
EncodeNodeId(obj.NodeId, stream);
EncodeUInt32(obj.AttributeId, stream);
EncodeString(obj.IndexRange, stream);
EncodeQualifiedName(obj.DataEncoding, stream);
}
/// <summary>
/// Initializer order matches EncodeReadValueId field for field.
/// </summary>
public static Opc.Types.ReadValueId DecodeReadValueId(Stream stream) {
	        return new Opc.Types.ReadValueId()
	        {
	
            NodeId = DecodeNodeId(stream),
AttributeId = DecodeUInt32(stream),
IndexRange = DecodeString(stream),
DataEncoding = DecodeQualifiedName(stream),
            };
}
/// <summary>
/// Five fields in this order: client handle, sampling interval, filter as an extension object,
/// queue size, and the discard flag.
/// </summary>
public static void EncodeMonitoringParameters(Opc.Types.MonitoringParameters obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.MonitoringParameters();
EncodeUInt32(obj.ClientHandle, stream);
EncodeDouble(obj.SamplingInterval, stream);
// The filter is written through the generic extension-object encoder, so its concrete type is
// handled there and not in this method.
EncodeExtensionObject(obj.Filter, stream);
EncodeUInt32(obj.QueueSize, stream);
EncodeBoolean(obj.DiscardOldest, stream);
}
/// <summary>
/// Mirrors EncodeMonitoringParameters. Filter comes back as an extension object.
/// </summary>
public static Opc.Types.MonitoringParameters DecodeMonitoringParameters(Stream stream) {
	        return new Opc.Types.MonitoringParameters()
	        {
	
            ClientHandle = DecodeUInt32(stream),
SamplingInterval = DecodeDouble(stream),
Filter = DecodeExtensionObject(stream),
QueueSize = DecodeUInt32(stream),
DiscardOldest = DecodeBoolean(stream),
            };
}
/// <summary>
/// A nested ReadValueId, then the monitoring mode as Int32, then a nested MonitoringParameters. The
/// nested records have no length prefix, so they sit back to back.
/// </summary>
public static void EncodeMonitoredItemCreateRequest(Opc.Types.MonitoredItemCreateRequest obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.MonitoredItemCreateRequest();
EncodeReadValueId(obj.ItemToMonitor, stream);
EncodeInt32((int)obj.MonitoringMode, stream);
EncodeMonitoringParameters(obj.RequestedParameters, stream);
}
/// <summary>
/// The cast to MonitoringMode accepts whatever Int32 was read.
/// </summary>
public static Opc.Types.MonitoredItemCreateRequest DecodeMonitoredItemCreateRequest(Stream stream) {
	        return new Opc.Types.MonitoredItemCreateRequest()
	        {
	
            ItemToMonitor = DecodeReadValueId(stream),
MonitoringMode = (Opc.Types.MonitoringMode)DecodeInt32(stream),
RequestedParameters = DecodeMonitoringParameters(stream),
            };
}
/// <summary>
/// The header, the subscription id and the timestamps choice come before the counted list of items
/// to create.
/// </summary>
public static void EncodeCreateMonitoredItemsRequest(Opc.Types.CreateMonitoredItemsRequest obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.CreateMonitoredItemsRequest();
EncodeRequestHeader(obj.RequestHeader, stream);
EncodeUInt32(obj.SubscriptionId, stream);
EncodeInt32((int)obj.TimestampsToReturn, stream);
// -1 marks a null item list. An empty array writes 0 and then nothing more.
if (obj.ItemsToCreate == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.ItemsToCreate.Length, stream);
for (int ii = 0; ii < obj.ItemsToCreate.Length; ii++)
        EncodeMonitoredItemCreateRequest(obj.ItemsToCreate[ii], stream);
}
}
/// <summary>
/// Fixed fields are read first with explicit statements, then the checked count n3 decides whether
/// the item array is allocated.
/// </summary>
public static Opc.Types.CreateMonitoredItemsRequest DecodeCreateMonitoredItemsRequest(Stream stream) {
	        Opc.Types.CreateMonitoredItemsRequest obj = new Opc.Types.CreateMonitoredItemsRequest();
	        obj.RequestHeader = DecodeRequestHeader(stream);
obj.SubscriptionId = DecodeUInt32(stream);
obj.TimestampsToReturn = (Opc.Types.TimestampsToReturn)DecodeInt32(stream);
int n3 = CheckArrayLength(DecodeInt32(stream), stream);
if (n3 >= 0)
{
        obj.ItemsToCreate = new Opc.Types.MonitoredItemCreateRequest[n3];
}
// Each item is a full MonitoredItemCreateRequest record, so the loop consumes a nested ReadValueId
// and MonitoringParameters for every entry.
for (int ii = 0; ii < n3; ii++)
        obj.ItemsToCreate[ii] = DecodeMonitoredItemCreateRequest(stream);
	        return obj;
}
/// <summary>
/// The status, the assigned item id, and the revised interval and queue size are written as
/// scalars, and the filter result last as an extension object.
/// </summary>
public static void EncodeMonitoredItemCreateResult(Opc.Types.MonitoredItemCreateResult obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.MonitoredItemCreateResult();
EncodeInt32((int)obj.StatusCode, stream);
EncodeUInt32(obj.MonitoredItemId, stream);
EncodeDouble(obj.RevisedSamplingInterval, stream);
EncodeUInt32(obj.RevisedQueueSize, stream);
EncodeExtensionObject(obj.FilterResult, stream);
}
/// <summary>
/// Same five fields in the same order as the encoder.
/// </summary>
public static Opc.Types.MonitoredItemCreateResult DecodeMonitoredItemCreateResult(Stream stream) {
	        return new Opc.Types.MonitoredItemCreateResult()
	        {
	
            StatusCode = (Opc.Types.StatusCodes)DecodeInt32(stream),
MonitoredItemId = DecodeUInt32(stream),
RevisedSamplingInterval = DecodeDouble(stream),
RevisedQueueSize = DecodeUInt32(stream),
FilterResult = DecodeExtensionObject(stream),
            };
}
/// <summary>
/// The response header, then results and diagnostics, each as a counted list with -1 for null.
/// </summary>
public static void EncodeCreateMonitoredItemsResponse(Opc.Types.CreateMonitoredItemsResponse obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.CreateMonitoredItemsResponse();
EncodeResponseHeader(obj.ResponseHeader, stream);
if (obj.Results == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.Results.Length, stream);
for (int ii = 0; ii < obj.Results.Length; ii++)
        EncodeMonitoredItemCreateResult(obj.Results[ii], stream);
}
if (obj.DiagnosticInfos == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.DiagnosticInfos.Length, stream);
for (int ii = 0; ii < obj.DiagnosticInfos.Length; ii++)
        EncodeDiagnosticInfo(obj.DiagnosticInfos[ii], stream);
}
}
/// <summary>
/// Reads the header and then the two checked counts in order. A null list on the sending side
/// leaves the matching property unassigned by this method.
/// </summary>
public static Opc.Types.CreateMonitoredItemsResponse DecodeCreateMonitoredItemsResponse(Stream stream) {
	        Opc.Types.CreateMonitoredItemsResponse obj = new Opc.Types.CreateMonitoredItemsResponse();
	        obj.ResponseHeader = DecodeResponseHeader(stream);
int n1 = CheckArrayLength(DecodeInt32(stream), stream);
if (n1 >= 0)
{
        obj.Results = new Opc.Types.MonitoredItemCreateResult[n1];
}
for (int ii = 0; ii < n1; ii++)
        obj.Results[ii] = DecodeMonitoredItemCreateResult(stream);
int n2 = CheckArrayLength(DecodeInt32(stream), stream);
if (n2 >= 0)
{
        obj.DiagnosticInfos = new Opc.Types.DiagnosticInfo[n2];
}
for (int ii = 0; ii < n2; ii++)
        obj.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream);
	        return obj;
}
/// <summary>
/// Nine fields in order, including a nested ApplicationDescription and two byte strings for the
/// nonce and certificate, ending with the maximum response size.
/// </summary>
public static void EncodeCreateSessionRequest(Opc.Types.CreateSessionRequest obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.CreateSessionRequest();
EncodeRequestHeader(obj.RequestHeader, stream);
EncodeApplicationDescription(obj.ClientDescription, stream);
EncodeString(obj.ServerUri, stream);
EncodeString(obj.EndpointUrl, stream);
EncodeString(obj.SessionName, stream);
EncodeByteString(obj.ClientNonce, stream);
EncodeByteString(obj.ClientCertificate, stream);
EncodeDouble(obj.RequestedSessionTimeout, stream);
EncodeUInt32(obj.MaxResponseMessageSize, stream);
}
/// <summary>
/// The initializer reads the fields in the encoder's order. The three strings and the two byte
/// strings are told apart only by position.
/// </summary>
public static Opc.Types.CreateSessionRequest DecodeCreateSessionRequest(Stream stream) {
	        return new Opc.Types.CreateSessionRequest()
	        {
	
            RequestHeader = DecodeRequestHeader(stream),
ClientDescription = DecodeApplicationDescription(stream),
ServerUri = DecodeString(stream),
EndpointUrl = DecodeString(stream),
SessionName = DecodeString(stream),
ClientNonce = DecodeByteString(stream),
ClientCertificate = DecodeByteString(stream),
RequestedSessionTimeout = DecodeDouble(stream),
MaxResponseMessageSize = DecodeUInt32(stream),
            };
}
/// <summary>
/// The policy id, the token type as Int32, and then three strings.
/// </summary>
public static void EncodeUserTokenPolicy(Opc.Types.UserTokenPolicy obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.UserTokenPolicy();
EncodeString(obj.PolicyId, stream);
EncodeInt32((int)obj.TokenType, stream);
EncodeString(obj.IssuedTokenType, stream);
EncodeString(obj.IssuerEndpointUrl, stream);
EncodeString(obj.SecurityPolicyUri, stream);
}
/// <summary>
/// The cast to UserTokenType is done here, and any Int32 is accepted.
/// </summary>
public static Opc.Types.UserTokenPolicy DecodeUserTokenPolicy(Stream stream) {
	        return new Opc.Types.UserTokenPolicy()
	        {
	
            PolicyId = DecodeString(stream),
TokenType = (Opc.Types.UserTokenType)DecodeInt32(stream),
IssuedTokenType = DecodeString(stream),
IssuerEndpointUrl = DecodeString(stream),
SecurityPolicyUri = DecodeString(stream),
            };
}
/// <summary>
/// The counted UserIdentityTokens list sits in the middle of the record, so the TransportProfileUri
/// and SecurityLevel that follow can only be located after every token policy is read.
/// </summary>
public static void EncodeEndpointDescription(Opc.Types.EndpointDescription obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.EndpointDescription();
EncodeString(obj.EndpointUrl, stream);
EncodeApplicationDescription(obj.Server, stream);
EncodeByteString(obj.ServerCertificate, stream);
EncodeInt32((int)obj.SecurityMode, stream);
EncodeString(obj.SecurityPolicyUri, stream);
// A null token list writes -1 and then goes straight on to TransportProfileUri.
if (obj.UserIdentityTokens == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.UserIdentityTokens.Length, stream);
for (int ii = 0; ii < obj.UserIdentityTokens.Length; ii++)
        EncodeUserTokenPolicy(obj.UserIdentityTokens[ii], stream);
}
EncodeString(obj.TransportProfileUri, stream);
EncodeByte(obj.SecurityLevel, stream);
}
/// <summary>
/// Uses explicit statements because of the conditional array allocation. The fields after the list
/// are read only once the loop is done.
/// </summary>
public static Opc.Types.EndpointDescription DecodeEndpointDescription(Stream stream) {
	        Opc.Types.EndpointDescription obj = new Opc.Types.EndpointDescription();
	        obj.EndpointUrl = DecodeString(stream);
obj.Server = DecodeApplicationDescription(stream);
obj.ServerCertificate = DecodeByteString(stream);
obj.SecurityMode = (Opc.Types.MessageSecurityMode)DecodeInt32(stream);
obj.SecurityPolicyUri = DecodeString(stream);
// n5 is checked like the other counts. A value of 0 gives an empty token array, and -1 leaves
// UserIdentityTokens unassigned by this method.
int n5 = CheckArrayLength(DecodeInt32(stream), stream);
if (n5 >= 0)
{
        obj.UserIdentityTokens = new Opc.Types.UserTokenPolicy[n5];
}
for (int ii = 0; ii < n5; ii++)
        obj.UserIdentityTokens[ii] = DecodeUserTokenPolicy(stream);
// These two reads follow the token list, matching the tail of EncodeEndpointDescription.
obj.TransportProfileUri = DecodeString(stream);
obj.SecurityLevel = DecodeByte(stream);
	        return obj;
}
/// <summary>
/// Six scalar or nested fields, then two counted lists for endpoints and software certificates,
/// then the signature and the maximum request size. Each endpoint itself contains a counted list.
/// </summary>
public static void EncodeCreateSessionResponse(Opc.Types.CreateSessionResponse obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.CreateSessionResponse();
EncodeResponseHeader(obj.ResponseHeader, stream);
EncodeNodeId(obj.SessionId, stream);
EncodeNodeId(obj.AuthenticationToken, stream);
EncodeDouble(obj.RevisedSessionTimeout, stream);
EncodeByteString(obj.ServerNonce, stream);
EncodeByteString(obj.ServerCertificate, stream);
if (obj.ServerEndpoints == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.ServerEndpoints.Length, stream);
for (int ii = 0; ii < obj.ServerEndpoints.Length; ii++)
        EncodeEndpointDescription(obj.ServerEndpoints[ii], stream);
}
// The certificate list count directly follows the last encoded endpoint.
if (obj.ServerSoftwareCertificates == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.ServerSoftwareCertificates.Length, stream);
for (int ii = 0; ii < obj.ServerSoftwareCertificates.Length; ii++)
        EncodeSignedSoftwareCertificate(obj.ServerSoftwareCertificates[ii], stream);
}
// The signature and the size trail both lists, so their position depends on the full length of
// every endpoint and certificate before them.
EncodeSignatureData(obj.ServerSignature, stream);
EncodeUInt32(obj.MaxRequestMessageSize, stream);
}
/// <summary>
/// Follows EncodeCreateSessionResponse step for step. n6 and n7 are the two list counts, each
/// passed through CheckArrayLength.
/// </summary>
public static Opc.Types.CreateSessionResponse DecodeCreateSessionResponse(Stream stream) {
	        Opc.Types.CreateSessionResponse obj = new Opc.Types.CreateSessionResponse();
	        obj.ResponseHeader = DecodeResponseHeader(stream);
obj.SessionId = DecodeNodeId(stream);
obj.AuthenticationToken = DecodeNodeId(stream);
obj.RevisedSessionTimeout = DecodeDouble(stream);
obj.ServerNonce = DecodeByteString(stream);
obj.ServerCertificate = DecodeByteString(stream);
int n6 = CheckArrayLength(DecodeInt32(stream), stream);
if (n6 >= 0)
{
        obj.ServerEndpoints = new Opc.Types.EndpointDescription[n6];
}
for (int ii = 0; ii < n6; ii++)
        obj.ServerEndpoints[ii] = DecodeEndpointDescription(stream);
int n7 = CheckArrayLength(DecodeInt32(stream), stream);
if (n7 >= 0)
{
        obj.ServerSoftwareCertificates = new Opc.Types.SignedSoftwareCertificate[n7];
}
for (int ii = 0; ii < n7; ii++)
        obj.ServerSoftwareCertificates[ii] = DecodeSignedSoftwareCertificate(stream);
// The signature is read only after both loops finish, in the same position the encoder wrote it.
obj.ServerSignature = DecodeSignatureData(stream);
obj.MaxRequestMessageSize = DecodeUInt32(stream);
	        return obj;
}
/// <summary>
/// The header and then six subscription settings, in the order DecodeCreateSubscriptionRequest
/// reads them.
/// </summary>
public static void EncodeCreateSubscriptionRequest(Opc.Types.CreateSubscriptionRequest obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.CreateSubscriptionRequest();
EncodeRequestHeader(obj.RequestHeader, stream);
EncodeDouble(obj.RequestedPublishingInterval, stream);
EncodeUInt32(obj.RequestedLifetimeCount, stream);
EncodeUInt32(obj.RequestedMaxKeepAliveCount, stream);
EncodeUInt32(obj.MaxNotificationsPerPublish, stream);
EncodeBoolean(obj.PublishingEnabled, stream);
EncodeByte(obj.Priority, stream);
}
public static Opc.Types.CreateSubscriptionRequest DecodeCreateSubscriptionRequest(Stream stream) {
	        return new Opc.Types.CreateSubscriptionRequest()
	        {
	
            RequestHeader = DecodeRequestHeader(stream),
RequestedPublishingInterval = DecodeDouble(stream),
RequestedLifetimeCount = DecodeUInt32(stream),
RequestedMaxKeepAliveCount = DecodeUInt32(stream),
MaxNotificationsPerPublish = DecodeUInt32(stream),
PublishingEnabled = DecodeBoolean(stream),
Priority = DecodeByte(stream),
            };
}
/// <summary>
/// The response header, the assigned subscription id, and the three revised values.
/// </summary>
public static void EncodeCreateSubscriptionResponse(Opc.Types.CreateSubscriptionResponse obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.CreateSubscriptionResponse();
EncodeResponseHeader(obj.ResponseHeader, stream);
EncodeUInt32(obj.SubscriptionId, stream);
EncodeDouble(obj.RevisedPublishingInterval, stream);
EncodeUInt32(obj.RevisedLifetimeCount, stream);
EncodeUInt32(obj.RevisedMaxKeepAliveCount, stream);
}
public static Opc.Types.CreateSubscriptionResponse DecodeCreateSubscriptionResponse(Stream stream) {
	        return new Opc.Types.CreateSubscriptionResponse()
	        {
	
            ResponseHeader = DecodeResponseHeader(stream),
SubscriptionId = DecodeUInt32(stream),
RevisedPublishingInterval = DecodeDouble(stream),
RevisedLifetimeCount = DecodeUInt32(stream),
RevisedMaxKeepAliveCount = DecodeUInt32(stream),
            };
}
/// <summary>
/// The trigger as Int32, the deadband type as UInt32, and the deadband value as Double.
/// </summary>
public static void EncodeDataChangeFilter(Opc.Types.DataChangeFilter obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.DataChangeFilter();
EncodeInt32((int)obj.Trigger, stream);
EncodeUInt32(obj.DeadbandType, stream);
EncodeDouble(obj.DeadbandValue, stream);
}
/// <summary>
/// The cast to DataChangeTrigger accepts any Int32 read from the stream.
/// </summary>
public static Opc.Types.DataChangeFilter DecodeDataChangeFilter(Stream stream) {
	        return new Opc.Types.DataChangeFilter()
	        {
	
            Trigger = (Opc.Types.DataChangeTrigger)DecodeInt32(stream),
DeadbandType = DecodeUInt32(stream),
DeadbandValue = DecodeDouble(stream),
            };
}
/// <summary>
/// A client handle followed by a full DataValue record.
/// </summary>
public static void EncodeMonitoredItemNotification(Opc.Types.MonitoredItemNotification obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.MonitoredItemNotification();
EncodeUInt32(obj.ClientHandle, stream);
EncodeDataValue(obj.Value, stream);
}
public static Opc.Types.MonitoredItemNotification DecodeMonitoredItemNotification(Stream stream) {
	        return new Opc.Types.MonitoredItemNotification()
	        {
	
            ClientHandle = DecodeUInt32(stream),
Value = DecodeDataValue(stream),
            };
}
/// <summary>
/// Two counted lists: monitored-item notifications, then diagnostics. Each null list is written as
/// -1.
/// </summary>
public static void EncodeDataChangeNotification(Opc.Types.DataChangeNotification obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.DataChangeNotification();
if (obj.MonitoredItems == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.MonitoredItems.Length, stream);
for (int ii = 0; ii < obj.MonitoredItems.Length; ii++)
        EncodeMonitoredItemNotification(obj.MonitoredItems[ii], stream);
}
if (obj.DiagnosticInfos == null) { EncodeInt32(-1, stream); }
else
{
EncodeInt32((int)obj.DiagnosticInfos.Length, stream);
for (int ii = 0; ii < obj.DiagnosticInfos.Length; ii++)
        EncodeDiagnosticInfo(obj.DiagnosticInfos[ii], stream);
}
}
/// <summary>
/// Reads the notifications list and then the diagnostics list, each with a checked count and a
/// conditional allocation.
/// </summary>
public static Opc.Types.DataChangeNotification DecodeDataChangeNotification(Stream stream) {
	        Opc.Types.DataChangeNotification obj = new Opc.Types.DataChangeNotification();
int n1 = CheckArrayLength(DecodeInt32(stream), stream);
if (n1 >= 0)
{
        obj.MonitoredItems = new Opc.Types.MonitoredItemNotification[n1];
}
for (int ii = 0; ii < n1; ii++)
        obj.MonitoredItems[ii] = DecodeMonitoredItemNotification(stream);
int n2 = CheckArrayLength(DecodeInt32(stream), stream);
if (n2 >= 0)
{
        obj.DiagnosticInfos = new Opc.Types.DiagnosticInfo[n2];
}
for (int ii = 0; ii < n2; ii++)
        obj.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream);
	        return obj;
}
/// <summary>
/// The attribute mask is stored as Int32, followed by two localized texts, two UInt32 masks and the
/// abstract flag.
/// </summary>
public static void EncodeDataTypeAttributes(Opc.Types.DataTypeAttributes obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.DataTypeAttributes();
EncodeInt32((int)obj.SpecifiedAttributes, stream);
EncodeLocalizedText(obj.DisplayName, stream);
EncodeLocalizedText(obj.Description, stream);
EncodeUInt32(obj.WriteMask, stream);
EncodeUInt32(obj.UserWriteMask, stream);
EncodeBoolean(obj.IsAbstract, stream);
}
/// <summary>
/// The cast to NodeAttributesMask takes whatever Int32 was written, so a combined mask value is
/// kept as is.
/// </summary>
public static Opc.Types.DataTypeAttributes DecodeDataTypeAttributes(Stream stream) {
	        return new Opc.Types.DataTypeAttributes()
	        {
	
            SpecifiedAttributes = (Opc.Types.NodeAttributesMask)DecodeInt32(stream),
DisplayName = DecodeLocalizedText(stream),
Description = DecodeLocalizedText(stream),
WriteMask = DecodeUInt32(stream),
UserWriteMask = DecodeUInt32(stream),
IsAbstract = DecodeBoolean(stream),
            };
}
/// <summary>
/// The reference type, the direction flag, and the target as an expanded node id.
/// </summary>
public static void EncodeReferenceNode(Opc.Types.ReferenceNode obj, Stream stream) {
	        if (obj == null) obj = new Opc.Types.ReferenceNode();
EncodeNodeId(obj.ReferenceTypeId, stream);
EncodeBoolean(obj.IsInverse, stream);
EncodeExpandedNodeId(obj.TargetId, stream);
}
/// <summary>
/// Reads the three fields in the encoder's order.
/// </summary>
public static Opc.Types.ReferenceNode DecodeReferenceNode(Stream stream) {
	        return new Opc.Types.ReferenceNode()
	        {
	
            ReferenceTypeId = DecodeNodeId(stream),
IsInverse = DecodeBoolean(stream),
TargetId = DecodeExpandedNodeId(stream),
            };
}
        #endregion
    }
}

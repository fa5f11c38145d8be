using System;
using System.Collections.Generic;
using System.IO;
using Opc.Types;

namespace Opc.Serializing
{
  #region Serialize Class
  /// <summary>
  /// A class that serializes complex types to and from streams.
  /// </summary>
  public partial class Serialize
  {
    /// <summary>
    /// Decodes the given number of array elements, growing the result as elements are read.
    /// </summary>
    private static T[] DecodeArrayItems<T>(Stream stream, int length, Func<Stream, T> decodeItem)
    {
      // Elements are read one after another from the current stream position, so each decoder must
      // consume exactly the bytes its matching encoder wrote, or every later element and field
      // will be misread.
      List<T> items = new List<T>();
      for (int i = 0; i < length; i++)
      {
        items.Add(decodeItem(stream));
      }
      // A length of zero gives an empty array rather than null, so the decoded result keeps the
      // difference between an empty array and an absent one.
      return items.ToArray();
    }

    #region GetEndpointsRequest

    /// <summary>
    /// Decodes the GetEndpointsRequest from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static GetEndpointsRequest DecodeGetEndpointsRequest(Stream stream)
    {
      GetEndpointsRequest obj = new GetEndpointsRequest();
      obj.RequestHeader = DecodeRequestHeader(stream);
      obj.EndpointUrl = DecodeString(stream);
      // A negative length means the array was absent, and the field is left null. Zero still
      // yields an empty array, so null and empty survive a round trip as different values.
      int lengthLocaleIds = (int)DecodeInt32(stream);
      if (lengthLocaleIds >= 0)
        obj.LocaleIds = DecodeArrayItems<string>(stream, lengthLocaleIds, DecodeString);
      // The two arrays follow each other directly with no separator, so the locale list must be
      // fully consumed before this length is read.
      int lengthProfileUris = (int)DecodeInt32(stream);
      if (lengthProfileUris >= 0)
        obj.ProfileUris = DecodeArrayItems<string>(stream, lengthProfileUris, DecodeString);
      return obj;
    }

    #endregion

    #region GetEndpointsResponse

    /// <summary>
    /// Encodes the GetEndpointsResponse to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeGetEndpointsResponse(GetEndpointsResponse obj, Stream stream)
    {
      // A null object is encoded as a default instance, so the decoder always sees a complete
      // record rather than a null marker. Decoding therefore returns a default object, never null.
      if (obj == null)
        obj = new GetEndpointsResponse();
      EncodeResponseHeader(obj.ResponseHeader, stream);
      // A null array is written as length -1, which the decoder turns back into null. An empty
      // array is written as 0 and comes back empty.
      if (obj.Endpoints == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.Endpoints.Length, stream);
        for (int i = 0; i < obj.Endpoints.Length; i++)
        {
          EncodeEndpointDescription(obj.Endpoints[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the GetEndpointsResponse from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static GetEndpointsResponse DecodeGetEndpointsResponse(Stream stream)
    {
      GetEndpointsResponse obj = new GetEndpointsResponse();
      obj.ResponseHeader = DecodeResponseHeader(stream);
      int lengthEndpoints = (int)DecodeInt32(stream);
      if (lengthEndpoints >= 0)
        obj.Endpoints = DecodeArrayItems<EndpointDescription>(stream, lengthEndpoints, DecodeEndpointDescription);
      return obj;
    }

    #endregion

    #region HistoryData

    /// <summary>
    /// Encodes the HistoryData to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeHistoryData(HistoryData obj, Stream stream)
    {
      if (obj == null)
        obj = new HistoryData();
      if (obj.DataValues == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.DataValues.Length, stream);
        for (int i = 0; i < obj.DataValues.Length; i++)
        {
          EncodeDataValue(obj.DataValues[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the HistoryData from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static HistoryData DecodeHistoryData(Stream stream)
    {
      HistoryData obj = new HistoryData();
      int lengthDataValues = (int)DecodeInt32(stream);
      if (lengthDataValues >= 0)
        obj.DataValues = DecodeArrayItems<DataValue>(stream, lengthDataValues, DecodeDataValue);
      return obj;
    }

    #endregion

    #region HistoryEvent

    /// <summary>
    /// Encodes the HistoryEvent to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeHistoryEvent(HistoryEvent obj, Stream stream)
    {
      if (obj == null)
        obj = new HistoryEvent();
      if (obj.Events == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.Events.Length, stream);
        for (int i = 0; i < obj.Events.Length; i++)
        {
          EncodeEventNotification(obj.Events[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the HistoryEvent from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static HistoryEvent DecodeHistoryEvent(Stream stream)
    {
      HistoryEvent obj = new HistoryEvent();
      int lengthEvents = (int)DecodeInt32(stream);
      if (lengthEvents >= 0)
        obj.Events = DecodeArrayItems<EventNotification>(stream, lengthEvents, DecodeEventNotification);
      return obj;
    }

    #endregion

    #region HistoryReadValueId

    /// <summary>
    /// Encodes the HistoryReadValueId to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeHistoryReadValueId(HistoryReadValueId obj, Stream stream)
    {
      if (obj == null)
        obj = new HistoryReadValueId();
      EncodeNodeId(obj.NodeId, stream);
      EncodeString(obj.IndexRange, stream);
      EncodeQualifiedName(obj.DataEncoding, stream);
      EncodeByteString(obj.ContinuationPoint, stream);
    }

    /// <summary>
    /// Decodes the HistoryReadValueId from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static HistoryReadValueId DecodeHistoryReadValueId(Stream stream)
    {
      return new HistoryReadValueId() { NodeId = DecodeNodeId(stream), IndexRange = DecodeString(stream), DataEncoding = DecodeQualifiedName(stream), ContinuationPoint = DecodeByteString(stream) };
    }

    #endregion

    #region HistoryReadRequest

    /// <summary>
    /// Encodes the HistoryReadRequest to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeHistoryReadRequest(HistoryReadRequest obj, Stream stream)
    {
      if (obj == null)
        obj = new HistoryReadRequest();
      EncodeRequestHeader(obj.RequestHeader, stream);
      EncodeExtensionObject(obj.HistoryReadDetails, stream);
      // The enum is written as its underlying Int32 value. The decoder converts it back with
      // Enum.ToObject, which accepts values that have no named member, so unknown values pass
      // through unchanged.
      EncodeInt32((int)((TimestampsToReturn)obj.TimestampsToReturn), stream);
      EncodeBoolean(obj.ReleaseContinuationPoints, stream);
      if (obj.NodesToRead == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.NodesToRead.Length, stream);
        for (int i = 0; i < obj.NodesToRead.Length; i++)
        {
          EncodeHistoryReadValueId(obj.NodesToRead[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the HistoryReadRequest from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static HistoryReadRequest DecodeHistoryReadRequest(Stream stream)
    {
      HistoryReadRequest obj = new HistoryReadRequest();
      obj.RequestHeader = DecodeRequestHeader(stream);
      obj.HistoryReadDetails = DecodeExtensionObject(stream);
      // Enum.ToObject does not check that the value is defined, so a value the enum does not name
      // is stored as it stands instead of throwing.
      obj.TimestampsToReturn = (TimestampsToReturn)Enum.ToObject(typeof(TimestampsToReturn), DecodeInt32(stream));
      obj.ReleaseContinuationPoints = DecodeBoolean(stream);
      int lengthNodesToRead = (int)DecodeInt32(stream);
      if (lengthNodesToRead >= 0)
        obj.NodesToRead = DecodeArrayItems<HistoryReadValueId>(stream, lengthNodesToRead, DecodeHistoryReadValueId);
      return obj;
    }

    #endregion

    #region HistoryReadResult

    /// <summary>
    /// Encodes the HistoryReadResult to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeHistoryReadResult(HistoryReadResult obj, Stream stream)
    {
      if (obj == null)
        obj = new HistoryReadResult();
      // The status code goes through UInt32 and then Int32, so values with the high bit set are
      // written with the same bit pattern. For example, 0x80000000 is written as -2147483648, and
      // the decoder restores the same bits through Enum.ToObject.
      EncodeInt32((int)((UInt32)obj.StatusCode), stream);
      EncodeByteString(obj.ContinuationPoint, stream);
      EncodeExtensionObject(obj.HistoryData, stream);
    }

    /// <summary>
    /// Decodes the HistoryReadResult from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static HistoryReadResult DecodeHistoryReadResult(Stream stream)
    {
      // Object-initializer assignments run in source order, so the fields are read in the same
      // order the encoder wrote them: status, continuation point, then history data.
      return new HistoryReadResult() { StatusCode = (StatusCodes)Enum.ToObject(typeof(StatusCodes), DecodeInt32(stream)), ContinuationPoint = DecodeByteString(stream), HistoryData = DecodeExtensionObject(stream) };
    }

    #endregion

    #region HistoryReadResponse

    /// <summary>
    /// Encodes the HistoryReadResponse to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeHistoryReadResponse(HistoryReadResponse obj, Stream stream)
    {
      if (obj == null)
        obj = new HistoryReadResponse();
      EncodeResponseHeader(obj.ResponseHeader, stream);
      if (obj.Results == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.Results.Length, stream);
        for (int i = 0; i < obj.Results.Length; i++)
        {
          EncodeHistoryReadResult(obj.Results[i], stream);
        }
      }
      // The diagnostic array follows the results array directly, and each array has its own length
      // prefix. Either array can be null on its own.
      if (obj.DiagnosticInfos == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.DiagnosticInfos.Length, stream);
        for (int i = 0; i < obj.DiagnosticInfos.Length; i++)
        {
          EncodeDiagnosticInfo(obj.DiagnosticInfos[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the HistoryReadResponse from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static HistoryReadResponse DecodeHistoryReadResponse(Stream stream)
    {
      HistoryReadResponse obj = new HistoryReadResponse();
      obj.ResponseHeader = DecodeResponseHeader(stream);
      // The results array and the diagnostic array are decoded independently, so a response may
      // carry results with no diagnostics, or the reverse.
      int lengthResults = (int)DecodeInt32(stream);
      if (lengthResults >= 0)
        obj.Results = DecodeArrayItems<HistoryReadResult>(stream, lengthResults, DecodeHistoryReadResult);
      int lengthDiagnosticInfos = (int)DecodeInt32(stream);
      if (lengthDiagnosticInfos >= 0)
        obj.DiagnosticInfos = DecodeArrayItems<DiagnosticInfo>(stream, lengthDiagnosticInfos, DecodeDiagnosticInfo);
      return obj;
    }

    #endregion

    #region HistoryUpdateDetails

    /// <summary>
    /// Encodes the HistoryUpdateDetails to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeHistoryUpdateDetails(HistoryUpdateDetails obj, Stream stream)
    {
      if (obj == null)
        obj = new HistoryUpdateDetails();
      EncodeNodeId(obj.NodeId, stream);
    }

    /// <summary>
    /// Decodes the HistoryUpdateDetails from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static HistoryUpdateDetails DecodeHistoryUpdateDetails(Stream stream)
    {
      return new HistoryUpdateDetails() { NodeId = DecodeNodeId(stream) };
    }

    #endregion

    #region HistoryUpdateRequest

    /// <summary>
    /// Encodes the HistoryUpdateRequest to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeHistoryUpdateRequest(HistoryUpdateRequest obj, Stream stream)
    {
      if (obj == null)
        obj = new HistoryUpdateRequest();
      EncodeRequestHeader(obj.RequestHeader, stream);
      if (obj.HistoryUpdateDetails == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.HistoryUpdateDetails.Length, stream);
        for (int i = 0; i < obj.HistoryUpdateDetails.Length; i++)
        {
          // Each update detail is written as an extension object, which carries its own type
          // information, so the array can hold different detail types.
          EncodeExtensionObject(obj.HistoryUpdateDetails[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the HistoryUpdateRequest from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static HistoryUpdateRequest DecodeHistoryUpdateRequest(Stream stream)
    {
      HistoryUpdateRequest obj = new HistoryUpdateRequest();
      obj.RequestHeader = DecodeRequestHeader(stream);
      int lengthHistoryUpdateDetails = (int)DecodeInt32(stream);
      if (lengthHistoryUpdateDetails >= 0)
        obj.HistoryUpdateDetails = DecodeArrayItems<ExtensionObject>(stream, lengthHistoryUpdateDetails, DecodeExtensionObject);
      return obj;
    }

    #endregion

    #region HistoryUpdateResult

    /// <summary>
    /// Encodes the HistoryUpdateResult to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeHistoryUpdateResult(HistoryUpdateResult obj, Stream stream)
    {
      if (obj == null)
        obj = new HistoryUpdateResult();
      EncodeInt32((int)((UInt32)obj.StatusCode), stream);
      if (obj.OperationResults == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.OperationResults.Length, stream);
        for (int i = 0; i < obj.OperationResults.Length; i++)
        {
          // Each operation result uses the same UInt32-to-Int32 reinterpretation as the top-level
          // status code, so the bit pattern is kept for the decoder.
          EncodeInt32((int)((UInt32)obj.OperationResults[i]), stream);
        }
      }
      if (obj.DiagnosticInfos == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.DiagnosticInfos.Length, stream);
        for (int i = 0; i < obj.DiagnosticInfos.Length; i++)
        {
          EncodeDiagnosticInfo(obj.DiagnosticInfos[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the HistoryUpdateResult from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static HistoryUpdateResult DecodeHistoryUpdateResult(Stream stream)
    {
      HistoryUpdateResult obj = new HistoryUpdateResult();
      obj.StatusCode = (StatusCodes)Enum.ToObject(typeof(StatusCodes), DecodeInt32(stream));
      int lengthOperationResults = (int)DecodeInt32(stream);
      // The lambda reads one Int32 per element from the stream it is given, and that stream is the
      // same one passed in here.
      if (lengthOperationResults >= 0)
        obj.OperationResults = DecodeArrayItems<StatusCodes>(stream, lengthOperationResults, s => (StatusCodes)Enum.ToObject(typeof(StatusCodes), DecodeInt32(s)));
      int lengthDiagnosticInfos = (int)DecodeInt32(stream);
      if (lengthDiagnosticInfos >= 0)
        obj.DiagnosticInfos = DecodeArrayItems<DiagnosticInfo>(stream, lengthDiagnosticInfos, DecodeDiagnosticInfo);
      return obj;
    }

    #endregion

    #region HistoryUpdateResponse

    /// <summary>
    /// Encodes the HistoryUpdateResponse to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeHistoryUpdateResponse(HistoryUpdateResponse obj, Stream stream)
    {
      if (obj == null)
        obj = new HistoryUpdateResponse();
      EncodeResponseHeader(obj.ResponseHeader, stream);
      if (obj.Results == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.Results.Length, stream);
        for (int i = 0; i < obj.Results.Length; i++)
        {
          EncodeHistoryUpdateResult(obj.Results[i], stream);
        }
      }
      if (obj.DiagnosticInfos == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.DiagnosticInfos.Length, stream);
        for (int i = 0; i < obj.DiagnosticInfos.Length; i++)
        {
          EncodeDiagnosticInfo(obj.DiagnosticInfos[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the HistoryUpdateResponse from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static HistoryUpdateResponse DecodeHistoryUpdateResponse(Stream stream)
    {
      HistoryUpdateResponse obj = new HistoryUpdateResponse();
      obj.ResponseHeader = DecodeResponseHeader(stream);
      int lengthResults = (int)DecodeInt32(stream);
      if (lengthResults >= 0)
        obj.Results = DecodeArrayItems<HistoryUpdateResult>(stream, lengthResults, DecodeHistoryUpdateResult);
      int lengthDiagnosticInfos = (int)DecodeInt32(stream);
      if (lengthDiagnosticInfos >= 0)
        obj.DiagnosticInfos = DecodeArrayItems<DiagnosticInfo>(stream, lengthDiagnosticInfos, DecodeDiagnosticInfo);
      return obj;
    }

    #endregion

    #region LiteralOperand

    /// <summary>
    /// Encodes the LiteralOperand to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeLiteralOperand(LiteralOperand obj, Stream stream)
    {
      if (obj == null)
        obj = new LiteralOperand();
      EncodeVariant(obj.Value, stream);
    }

    /// <summary>
    /// Decodes the LiteralOperand from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static LiteralOperand DecodeLiteralOperand(Stream stream)
    {
      return new LiteralOperand() { Value = DecodeVariant(stream) };
    }

    #endregion

    #region MethodAttributes

    /// <summary>
    /// Encodes the MethodAttributes to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeMethodAttributes(MethodAttributes obj, Stream stream)
    {
      if (obj == null)
        obj = new MethodAttributes();
      // The attribute mask is written first and goes through UInt32, so all 32 flag bits are
      // preserved. The decoder reads it back as the flags enum in the same position.
      EncodeInt32((int)((UInt32)obj.SpecifiedAttributes), stream);
      EncodeLocalizedText(obj.DisplayName, stream);
      EncodeLocalizedText(obj.Description, stream);
      EncodeUInt32(obj.WriteMask, stream);
      EncodeUInt32(obj.UserWriteMask, stream);
      EncodeBoolean(obj.Executable, stream);
      EncodeBoolean(obj.UserExecutable, stream);
    }

    /// <summary>
    /// Decodes the MethodAttributes from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static MethodAttributes DecodeMethodAttributes(Stream stream)
    {
      // Field order in this initializer must match the encoder exactly: mask, display name,
      // description, write mask, user write mask, then the two executable flags.
      return new MethodAttributes() { SpecifiedAttributes = (NodeAttributesMask)Enum.ToObject(typeof(NodeAttributesMask), DecodeInt32(stream)), DisplayName = DecodeLocalizedText(stream), Description = DecodeLocalizedText(stream), WriteMask = DecodeUInt32(stream), UserWriteMask = DecodeUInt32(stream), Executable = DecodeBoolean(stream), UserExecutable = DecodeBoolean(stream) };
    }

    #endregion

    #region MethodNode

    /// <summary>
    /// Encodes the MethodNode to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeMethodNode(MethodNode obj, Stream stream)
    {
      if (obj == null)
        obj = new MethodNode();
      EncodeNodeId(obj.NodeId, stream);
      // NodeClass is cast straight to Int32 here. The decoder casts the Int32 back directly, so
      // values with no named member are kept as well.
      EncodeInt32((int)obj.NodeClass, stream);
      EncodeQualifiedName(obj.BrowseName, stream);
      EncodeLocalizedText(obj.DisplayName, stream);
      EncodeLocalizedText(obj.Description, stream);
      EncodeUInt32(obj.WriteMask, stream);
      EncodeUInt32(obj.UserWriteMask, stream);
      if (obj.References == null)
        EncodeInt32(-1, stream);
      else
      {
        // References is a list, so its length comes from Count instead of Length. It is still
        // written with the same -1 convention for null.
        EncodeInt32(obj.References.Count, stream);
        for (int i = 0; i < obj.References.Count; i++)
        {
          EncodeReferenceNode(obj.References[i], stream);
        }
      }
      // The method-specific flags are written after the references. Because of that, the decoder
      // must finish reading all references before it reads these flags.
      EncodeBoolean(obj.Executable, stream);
      EncodeBoolean(obj.UserExecutable, stream);
    }

    /// <summary>
    /// Decodes the MethodNode from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static MethodNode DecodeMethodNode(Stream stream)
    {
      MethodNode obj = new MethodNode();
      obj.NodeId = DecodeNodeId(stream);
      obj.NodeClass = (NodeClass)DecodeInt32(stream);
      obj.BrowseName = DecodeQualifiedName(stream);
      obj.DisplayName = DecodeLocalizedText(stream);
      obj.Description = DecodeLocalizedText(stream);
      obj.WriteMask = DecodeUInt32(stream);
      obj.UserWriteMask = DecodeUInt32(stream);
      // A negative length leaves References null. The loop below then runs zero times, because the
      // loop bound is also negative, so References is never touched while it is null.
      int lengthReferences = (int)DecodeInt32(stream);
      if (lengthReferences >= 0)
        obj.References = new List<ReferenceNode>();
      // The loop bound is the raw length, not a check for a list. It only runs when the length is
      // positive, which is exactly when the list was created above.
      for (int iReferences = 0; iReferences < lengthReferences; iReferences++)
      {
        obj.References.Add(DecodeReferenceNode(stream));
      }
      // These flags come after the reference list in the stream, which matches the order the
      // encoder used.
      obj.Executable = DecodeBoolean(stream);
      obj.UserExecutable = DecodeBoolean(stream);
      return obj;
    }

    #endregion

    #region ModelChangeStructureDataType

    /// <summary>
    /// Encodes the ModelChangeStructureDataType to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeModelChangeStructureDataType(ModelChangeStructureDataType obj, Stream stream)
    {
      if (obj == null)
        obj = new ModelChangeStructureDataType();
      EncodeNodeId(obj.Affected, stream);
      EncodeNodeId(obj.AffectedType, stream);
      // Verb is written as a single byte, so only values from 0 to 255 can be carried.
      EncodeByte(obj.Verb, stream);
    }

    /// <summary>
    /// Decodes the ModelChangeStructureDataType from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static ModelChangeStructureDataType DecodeModelChangeStructureDataType(Stream stream)
    {
      return new ModelChangeStructureDataType() { Affected = DecodeNodeId(stream), AffectedType = DecodeNodeId(stream), Verb = DecodeByte(stream) };
    }

    #endregion

    #region MonitoredItemModifyRequest

    /// <summary>
    /// Encodes the MonitoredItemModifyRequest to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeMonitoredItemModifyRequest(MonitoredItemModifyRequest obj, Stream stream)
    {
      if (obj == null)
        obj = new MonitoredItemModifyRequest();
      EncodeUInt32(obj.MonitoredItemId, stream);
      // The monitoring parameters follow the item id directly, and their width depends entirely on
      // the matching encoder and decoder pair.
      EncodeMonitoringParameters(obj.RequestedParameters, stream);
    }

    /// <summary>
    /// Decodes the MonitoredItemModifyRequest from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static MonitoredItemModifyRequest DecodeMonitoredItemModifyRequest(Stream stream)
    {
      return new MonitoredItemModifyRequest() { MonitoredItemId = DecodeUInt32(stream), RequestedParameters = DecodeMonitoringParameters(stream) };
    }

    #endregion

    #region ModifyMonitoredItemsRequest

    /// <summary>
    /// Encodes the ModifyMonitoredItemsRequest to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeModifyMonitoredItemsRequest(ModifyMonitoredItemsRequest obj, Stream stream)
    {
      if (obj == null)
        obj = new ModifyMonitoredItemsRequest();
      EncodeRequestHeader(obj.RequestHeader, stream);
      EncodeUInt32(obj.SubscriptionId, stream);
      // The cast to TimestampsToReturn and then to int writes the enum's numeric value, the same
      // way the history read request does.
      EncodeInt32((int)((TimestampsToReturn)obj.TimestampsToReturn), stream);
      if (obj.ItemsToModify == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.ItemsToModify.Length, stream);
        for (int i = 0; i < obj.ItemsToModify.Length; i++)
        {
          EncodeMonitoredItemModifyRequest(obj.ItemsToModify[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the ModifyMonitoredItemsRequest from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static ModifyMonitoredItemsRequest DecodeModifyMonitoredItemsRequest(Stream stream)
    {
      ModifyMonitoredItemsRequest obj = new ModifyMonitoredItemsRequest();
      obj.RequestHeader = DecodeRequestHeader(stream);
      obj.SubscriptionId = DecodeUInt32(stream);
      obj.TimestampsToReturn = (TimestampsToReturn)Enum.ToObject(typeof(TimestampsToReturn), DecodeInt32(stream));
      int lengthItemsToModify = (int)DecodeInt32(stream);
      if (lengthItemsToModify >= 0)
        obj.ItemsToModify = DecodeArrayItems<MonitoredItemModifyRequest>(stream, lengthItemsToModify, DecodeMonitoredItemModifyRequest);
      return obj;
    }

    #endregion

    #region MonitoredItemModifyResult

    /// <summary>
    /// Encodes the MonitoredItemModifyResult to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeMonitoredItemModifyResult(MonitoredItemModifyResult obj, Stream stream)
    {
      if (obj == null)
        obj = new MonitoredItemModifyResult();
      EncodeInt32((int)((UInt32)obj.StatusCode), stream);
      // The sampling interval is written as a Double, so fractional values survive the round trip
      // without rounding.
      EncodeDouble(obj.RevisedSamplingInterval, stream);
      EncodeUInt32(obj.RevisedQueueSize, stream);
      EncodeExtensionObject(obj.FilterResult, stream);
    }

    /// <summary>
    /// Decodes the MonitoredItemModifyResult from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static MonitoredItemModifyResult DecodeMonitoredItemModifyResult(Stream stream)
    {
      return new MonitoredItemModifyResult() { StatusCode = (StatusCodes)Enum.ToObject(typeof(StatusCodes), DecodeInt32(stream)), RevisedSamplingInterval = DecodeDouble(stream), RevisedQueueSize = DecodeUInt32(stream), FilterResult = DecodeExtensionObject(stream) };
    }

    #endregion

    #region ModifyMonitoredItemsResponse

    /// <summary>
    /// Encodes the ModifyMonitoredItemsResponse to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeModifyMonitoredItemsResponse(ModifyMonitoredItemsResponse obj, Stream stream)
    {
      if (obj == null)
        obj = new ModifyMonitoredItemsResponse();
      EncodeResponseHeader(obj.ResponseHeader, stream);
      if (obj.Results == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.Results.Length, stream);
        for (int i = 0; i < obj.Results.Length; i++)
        {
          EncodeMonitoredItemModifyResult(obj.Results[i], stream);
        }
      }
      if (obj.DiagnosticInfos == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.DiagnosticInfos.Length, stream);
        for (int i = 0; i < obj.DiagnosticInfos.Length; i++)
        {
          EncodeDiagnosticInfo(obj.DiagnosticInfos[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the ModifyMonitoredItemsResponse from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static ModifyMonitoredItemsResponse DecodeModifyMonitoredItemsResponse(Stream stream)
    {
      ModifyMonitoredItemsResponse obj = new ModifyMonitoredItemsResponse();
      obj.ResponseHeader = DecodeResponseHeader(stream);
      int lengthResults = (int)DecodeInt32(stream);
      if (lengthResults >= 0)
        obj.Results = DecodeArrayItems<MonitoredItemModifyResult>(stream, lengthResults, DecodeMonitoredItemModifyResult);
      int lengthDiagnosticInfos = (int)DecodeInt32(stream);
      if (lengthDiagnosticInfos >= 0)
        obj.DiagnosticInfos = DecodeArrayItems<DiagnosticInfo>(stream, lengthDiagnosticInfos, DecodeDiagnosticInfo);
      return obj;
    }

    #endregion

    #region ModifySubscriptionRequest

    /// <summary>
    /// Encodes the ModifySubscriptionRequest to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeModifySubscriptionRequest(ModifySubscriptionRequest obj, Stream stream)
    {
      if (obj == null)
        obj = new ModifySubscriptionRequest();
      EncodeRequestHeader(obj.RequestHeader, stream);
      EncodeUInt32(obj.SubscriptionId, stream);
      // The field order here has to match the decoder's initializer: id, interval, lifetime,
      // keep-alive, notifications per publish, then priority.
      EncodeDouble(obj.RequestedPublishingInterval, stream);
      EncodeUInt32(obj.RequestedLifetimeCount, stream);
      EncodeUInt32(obj.RequestedMaxKeepAliveCount, stream);
      EncodeUInt32(obj.MaxNotificationsPerPublish, stream);
      // Priority takes a single byte, which limits it to values from 0 to 255.
      EncodeByte(obj.Priority, stream);
    }

    /// <summary>
    /// Decodes the ModifySubscriptionRequest from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static ModifySubscriptionRequest DecodeModifySubscriptionRequest(Stream stream)
    {
      // The initializer reads the fields in the same sequence the encoder wrote them, and this
      // order is what keeps the two aligned.
      return new ModifySubscriptionRequest() { RequestHeader = DecodeRequestHeader(stream), SubscriptionId = DecodeUInt32(stream), RequestedPublishingInterval = DecodeDouble(stream), RequestedLifetimeCount = DecodeUInt32(stream), RequestedMaxKeepAliveCount = DecodeUInt32(stream), MaxNotificationsPerPublish = DecodeUInt32(stream), Priority = DecodeByte(stream) };
    }

    #endregion

    #region ModifySubscriptionResponse

    /// <summary>
    /// Encodes the ModifySubscriptionResponse to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeModifySubscriptionResponse(ModifySubscriptionResponse obj, Stream stream)
    {
      if (obj == null)
        obj = new ModifySubscriptionResponse();
      EncodeResponseHeader(obj.ResponseHeader, stream);
      EncodeDouble(obj.RevisedPublishingInterval, stream);
      EncodeUInt32(obj.RevisedLifetimeCount, stream);
      EncodeUInt32(obj.RevisedMaxKeepAliveCount, stream);
    }

    /// <summary>
    /// Decodes the ModifySubscriptionResponse from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static ModifySubscriptionResponse DecodeModifySubscriptionResponse(Stream stream)
    {
      return new ModifySubscriptionResponse() { ResponseHeader = DecodeResponseHeader(stream), RevisedPublishingInterval = DecodeDouble(stream), RevisedLifetimeCount = DecodeUInt32(stream), RevisedMaxKeepAliveCount = DecodeUInt32(stream) };
    }

    #endregion

    #region Node

    /// <summary>
    /// Encodes the Node to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeNode(Node obj, Stream stream)
    {
      if (obj == null)
        obj = new Node();
      EncodeNodeId(obj.NodeId, stream);
      EncodeInt32((int)obj.NodeClass, stream);
      EncodeQualifiedName(obj.BrowseName, stream);
      EncodeLocalizedText(obj.DisplayName, stream);
      EncodeLocalizedText(obj.Description, stream);
      EncodeUInt32(obj.WriteMask, stream);
      EncodeUInt32(obj.UserWriteMask, stream);
      // Node uses the same -1 or Count prefix for its reference list as MethodNode does, but no
      // method flags follow it.
      if (obj.References == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.References.Count, stream);
        for (int i = 0; i < obj.References.Count; i++)
        {
          EncodeReferenceNode(obj.References[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the Node from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static Node DecodeNode(Stream stream)
    {
      Node obj = new Node();
      obj.NodeId = DecodeNodeId(stream);
      obj.NodeClass = (NodeClass)DecodeInt32(stream);
      obj.BrowseName = DecodeQualifiedName(stream);
      obj.DisplayName = DecodeLocalizedText(stream);
      obj.Description = DecodeLocalizedText(stream);
      obj.WriteMask = DecodeUInt32(stream);
      obj.UserWriteMask = DecodeUInt32(stream);
      // A negative length leaves References null. Zero gives an empty list, so the difference
      // between null and empty is preserved.
      int lengthReferences = (int)DecodeInt32(stream);
      if (lengthReferences >= 0)
        obj.References = new List<ReferenceNode>();
      for (int iReferences = 0; iReferences < lengthReferences; iReferences++)
      {
        obj.References.Add(DecodeReferenceNode(stream));
      }
      return obj;
    }

    #endregion

    #region NodeAttributes

    /// <summary>
    /// Encodes the NodeAttributes to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeNodeAttributes(NodeAttributes obj, Stream stream)
    {
      if (obj == null)
        obj = new NodeAttributes();
      // This layout is the same as the MethodAttributes prefix without the two executable flags.
      EncodeInt32((int)((UInt32)obj.SpecifiedAttributes), stream);
      EncodeLocalizedText(obj.DisplayName, stream);
      EncodeLocalizedText(obj.Description, stream);
      EncodeUInt32(obj.WriteMask, stream);
      EncodeUInt32(obj.UserWriteMask, stream);
    }

    /// <summary>
    /// Decodes the NodeAttributes from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static NodeAttributes DecodeNodeAttributes(Stream stream)
    {
      return new NodeAttributes() { SpecifiedAttributes = (NodeAttributesMask)Enum.ToObject(typeof(NodeAttributesMask), DecodeInt32(stream)), DisplayName = DecodeLocalizedText(stream), Description = DecodeLocalizedText(stream), WriteMask = DecodeUInt32(stream), UserWriteMask = DecodeUInt32(stream) };
    }

    #endregion

    #region NodeReference

    /// <summary>
    /// Encodes the NodeReference to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeNodeReference(NodeReference obj, Stream stream)
    {
      if (obj == null)
        obj = new NodeReference();
      EncodeNodeId(obj.NodeId, stream);
      EncodeNodeId(obj.ReferenceTypeId, stream);
      EncodeBoolean(obj.IsForward, stream);
      // The referenced ids follow the direction flag directly, and each one is a full NodeId
      // encoding.
      if (obj.ReferencedNodeIds == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.ReferencedNodeIds.Length, stream);
        for (int i = 0; i < obj.ReferencedNodeIds.Length; i++)
        {
          EncodeNodeId(obj.ReferencedNodeIds[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the NodeReference from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static NodeReference DecodeNodeReference(Stream stream)
    {
      NodeReference obj = new NodeReference();
      obj.NodeId = DecodeNodeId(stream);
      obj.ReferenceTypeId = DecodeNodeId(stream);
      obj.IsForward = DecodeBoolean(stream);
      int lengthReferencedNodeIds = (int)DecodeInt32(stream);
      if (lengthReferencedNodeIds >= 0)
        obj.ReferencedNodeIds = DecodeArrayItems<NodeId>(stream, lengthReferencedNodeIds, DecodeNodeId);
      return obj;
    }

    #endregion

    #region QueryDataDescription

    /// <summary>
    /// Encodes the QueryDataDescription to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeQueryDataDescription(QueryDataDescription obj, Stream stream)
    {
      if (obj == null)
        obj = new QueryDataDescription();
      EncodeRelativePath(obj.RelativePath, stream);
      EncodeUInt32(obj.AttributeId, stream);
      EncodeString(obj.IndexRange, stream);
    }

    /// <summary>
    /// Decodes the QueryDataDescription from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static QueryDataDescription DecodeQueryDataDescription(Stream stream)
    {
      return new QueryDataDescription() { RelativePath = DecodeRelativePath(stream), AttributeId = DecodeUInt32(stream), IndexRange = DecodeString(stream) };
    }

    #endregion

    #region NodeTypeDescription

    /// <summary>
    /// Encodes the NodeTypeDescription to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeNodeTypeDescription(NodeTypeDescription obj, Stream stream)
    {
      if (obj == null)
        obj = new NodeTypeDescription();
      // This is an ExpandedNodeId rather than a NodeId, so its encoding differs from the plain
      // node ids written elsewhere in this class.
      EncodeExpandedNodeId(obj.TypeDefinitionNode, stream);
      EncodeBoolean(obj.IncludeSubTypes, stream);
      if (obj.DataToReturn == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.DataToReturn.Length, stream);
        for (int i = 0; i < obj.DataToReturn.Length; i++)
        {
          EncodeQueryDataDescription(obj.DataToReturn[i], stream);
        }
      }
    }

    /// <summary>
    /// Decodes the NodeTypeDescription from the specified stream.
    /// </summary>
    /// <param name="stream">The stream</param>
    /// <returns></returns>
    public static NodeTypeDescription DecodeNodeTypeDescription(Stream stream)
    {
      NodeTypeDescription obj = new NodeTypeDescription();
      obj.TypeDefinitionNode = DecodeExpandedNodeId(stream);
      obj.IncludeSubTypes = DecodeBoolean(stream);
      int lengthDataToReturn = (int)DecodeInt32(stream);
      if (lengthDataToReturn >= 0)
        obj.DataToReturn = DecodeArrayItems<QueryDataDescription>(stream, lengthDataToReturn, DecodeQueryDataDescription);
      return obj;
    }

    #endregion

    #region NotificationMessage

    /// <summary>
    /// Encodes the NotificationMessage to the specified stream.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <param name="stream">The stream</param>
    public static void EncodeNotificationMessage(NotificationMessage obj, Stream stream)
    {
      if (obj == null)
        obj = new NotificationMessage();
      EncodeUInt32(obj.SequenceNumber, stream);
      EncodeDateTime(obj.PublishTime, stream);
      // The notification array follows the sequence number and the publish time. Each entry is an
      // extension object, so different notification types can be mixed in one message.
      if (obj.NotificationData == null)
        EncodeInt32(-1, stream);
      else
      {
        EncodeInt32(obj.NotificationData.Length, stream);
        for (int i = 0; i < obj.NotificationData.Length; i++)
        {
          EncodeExtensionObject(obj.NotificationData[i], stream);
        }
      }
    }

    #endregion
  }
  #endregion
}

/*
 * Converts OPC message and structure objects to and from a sequential binary stream, one
 * Encode/Decode pair per type, from the set-monitoring-mode response through the identity tokens.
 * Each encoder writes fields in a fixed order by calling lower-level primitives such as
 * EncodeInt32, EncodeString or EncodeRequestHeader, and its decoder reads them back in exactly
 * that order, so the two halves of a pair must always change together. Arrays are written as an
 * Int32 count followed by the elements, with -1 standing for a null array. Enumerations travel as
 * their Int32 value. Nested structures recurse into the matching pair, so one stream position is
 * shared and advanced by every call in the chain.
 */
namespace Opc.Serializing
{
  using System;
  using System.IO;
  using System.Runtime.Serialization.Json;
  using Opc.Types;

  public partial class Serialize
  {
    /// <summary>
    /// Rebuilds the response by reading the response header, then the Results array, then the
    /// DiagnosticInfos array. Each array is read as an Int32 count followed by that many elements,
    /// which mirrors the array layout the encoders in this class write.
    /// </summary>
    public static Opc.Types.SetMonitoringModeResponse DecodeSetMonitoringModeResponse(Stream stream)
    {
      SetMonitoringModeResponse field_SetMonitoringModeResponse = new SetMonitoringModeResponse();

      field_SetMonitoringModeResponse.ResponseHeader = DecodeResponseHeader(stream);

      // The count is read as a signed Int32 because encoders write -1 for a null array. A count of
      // 0 is a present but empty array.
      int field_ResultsArraySize = DecodeInt32(stream);

      // A negative count allocates nothing, so Results keeps whatever value the new object's
      // constructor gave it. A count of 0 allocates an empty array, which keeps empty distinct
      // from absent.
      if(field_ResultsArraySize >= 0)
      {
        field_SetMonitoringModeResponse.Results = new StatusCodes[field_ResultsArraySize];
      }

      // For a negative count this loop runs zero times, so no element bytes are consumed and the
      // next read starts at the following count.
      for(int i = 0; i < field_ResultsArraySize; i++)
      {
        // Each status is stored on the wire as a plain Int32 and cast back to the StatusCodes enum
        // without a range check. Any Int32, including one with no named member, becomes a
        // StatusCodes value.
        field_SetMonitoringModeResponse.Results[i] = (StatusCodes)DecodeInt32(stream);
      }

      int field_DiagnosticInfosArraySize = DecodeInt32(stream);

      if(field_DiagnosticInfosArraySize >= 0)
      {
        field_SetMonitoringModeResponse.DiagnosticInfos = new Opc.Types.DiagnosticInfo[field_DiagnosticInfosArraySize];
      }

      for(int i = 0; i < field_DiagnosticInfosArraySize; i++)
      {
        field_SetMonitoringModeResponse.DiagnosticInfos[i] = DecodeDiagnosticInfo(stream);
      }

      return field_SetMonitoringModeResponse;
    }

    /// <summary>
    /// Writes the request header, the PublishingEnabled flag, then the length-prefixed
    /// SubscriptionIds. For example, ids {7, 9} produce the header, a boolean, Int32 2, UInt32 7
    /// and UInt32 9, in that order.
    /// </summary>
    public static void EncodeSetPublishingModeRequest(SetPublishingModeRequest obj, Stream stream)
    {
      // A null request is replaced by a freshly constructed one, so the stream still receives a
      // complete record built from default field values instead of no bytes at all. This keeps
      // every reader positioned correctly.
      if (obj == null) {obj = new SetPublishingModeRequest();}

      EncodeRequestHeader(obj.RequestHeader, stream);

      EncodeBoolean(obj.PublishingEnabled, stream);

      // A null array is marked with the count -1 and no elements follow. The decoder uses that
      // negative count to skip allocation.
      if (obj.SubscriptionIds == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        // The count is written before any element so the decoder can size the array first. It must
        // equal the number of UInt32 values that follow.
        EncodeInt32(obj.SubscriptionIds.Length, stream);
        for(int i = 0; i < obj.SubscriptionIds.Length; i++)
        {
          EncodeUInt32(obj.SubscriptionIds[i], stream);
        }
      }
    }

    /// <summary>
    /// Reads the fields in the same order EncodeSetPublishingModeRequest writes them: header,
    /// boolean, then the counted UInt32 array. Reading them in any other order would shift every
    /// later field.
    /// </summary>
    public static Opc.Types.SetPublishingModeRequest DecodeSetPublishingModeRequest(Stream stream)
    {
      SetPublishingModeRequest field_SetPublishingModeRequest = new SetPublishingModeRequest();

      field_SetPublishingModeRequest.RequestHeader = DecodeRequestHeader(stream);

      field_SetPublishingModeRequest.PublishingEnabled = DecodeBoolean(stream);

      int field_SubscriptionIdsArraySize = DecodeInt32(stream);

      // Only a non-negative count creates the array. The -1 written for a null array leaves
      // SubscriptionIds as constructed.
      if(field_SubscriptionIdsArraySize >= 0)
      {
        field_SetPublishingModeRequest.SubscriptionIds = new UInt32[field_SubscriptionIdsArraySize];
      }

      for(int i = 0; i < field_SubscriptionIdsArraySize; i++)
      {
        field_SetPublishingModeRequest.SubscriptionIds[i] = DecodeUInt32(stream);
      }

      return field_SetPublishingModeRequest;
    }

    /// <summary>
    /// Writes the response header, the counted Results array and the counted DiagnosticInfos array.
    /// Each array is independently null-marked with -1.
    /// </summary>
    public static void EncodeSetPublishingModeResponse(SetPublishingModeResponse obj, Stream stream)
    {
      if (obj == null) {obj = new SetPublishingModeResponse();}

      EncodeResponseHeader(obj.ResponseHeader, stream);

      if (obj.Results == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.Results.Length, stream);
        for(int i = 0; i < obj.Results.Length; i++)
        {
          // StatusCodes values are written through an int cast, the inverse of the cast used when
          // decoding, so a status round-trips as its numeric value.
          EncodeInt32((int)obj.Results[i], stream);
        }
      }

      if (obj.DiagnosticInfos == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.DiagnosticInfos.Length, stream);
        for(int i = 0; i < obj.DiagnosticInfos.Length; i++)
        {
          // Each element is passed to EncodeDiagnosticInfo as-is, including any null entry inside
          // a non-null array. What that produces depends on EncodeDiagnosticInfo.
          EncodeDiagnosticInfo(obj.DiagnosticInfos[i], stream);
        }
      }
    }

    /// <summary>
    /// Mirror of EncodeSetPublishingModeResponse: header, counted StatusCodes array, counted
    /// DiagnosticInfo array. The second count is read only after every element of the first array
    /// has been consumed.
    /// </summary>
    public static Opc.Types.SetPublishingModeResponse DecodeSetPublishingModeResponse(Stream stream)
    {
      SetPublishingModeResponse field_SetPublishingModeResponse = new SetPublishingModeResponse();

      field_SetPublishingModeResponse.ResponseHeader = DecodeResponseHeader(stream);

      int field_ResultsArraySize = DecodeInt32(stream);

      if(field_ResultsArraySize >= 0)
      {
        field_SetPublishingModeResponse.Results = new StatusCodes[field_ResultsArraySize];
      }

      for(int i = 0; i < field_ResultsArraySize; i++)
      {
        field_SetPublishingModeResponse.Results[i] = (StatusCodes)DecodeInt32(stream);
      }

      int field_DiagnosticInfosArraySize = DecodeInt32(stream);

      if(field_DiagnosticInfosArraySize >= 0)
      {
        field_SetPublishingModeResponse.DiagnosticInfos = new Opc.Types.DiagnosticInfo[field_DiagnosticInfosArraySize];
      }

      for(int i = 0; i < field_DiagnosticInfosArraySize; i++)
      {
        field_SetPublishingModeResponse.DiagnosticInfos[i] = DecodeDiagnosticInfo(stream);
      }

      return field_SetPublishingModeResponse;
    }

    /// <summary>
    /// Writes the header, two UInt32 identifiers, then two counted UInt32 arrays. With LinksToAdd
    /// {3} and LinksToRemove null, the arrays section is Int32 1, UInt32 3, Int32 -1.
    /// </summary>
    public static void EncodeSetTriggeringRequest(SetTriggeringRequest obj, Stream stream)
    {
      if (obj == null) {obj = new SetTriggeringRequest();}

      EncodeRequestHeader(obj.RequestHeader, stream);

      // SubscriptionId must precede TriggeringItemId. Both are unsigned 32-bit values, and the
      // decoder assigns them in this order.
      EncodeUInt32(obj.SubscriptionId, stream);

      EncodeUInt32(obj.TriggeringItemId, stream);

      // LinksToAdd and LinksToRemove are each length-prefixed on their own. A null in one does not
      // affect how the other is written.
      if (obj.LinksToAdd == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.LinksToAdd.Length, stream);
        for(int i = 0; i < obj.LinksToAdd.Length; i++)
        {
          EncodeUInt32(obj.LinksToAdd[i], stream);
        }
      }

      if (obj.LinksToRemove == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.LinksToRemove.Length, stream);
        for(int i = 0; i < obj.LinksToRemove.Length; i++)
        {
          EncodeUInt32(obj.LinksToRemove[i], stream);
        }
      }
    }

    /// <summary>
    /// Reads header, SubscriptionId, TriggeringItemId, then the two arrays in the order
    /// EncodeSetTriggeringRequest writes them.
    /// </summary>
    public static Opc.Types.SetTriggeringRequest DecodeSetTriggeringRequest(Stream stream)
    {
      SetTriggeringRequest field_SetTriggeringRequest = new SetTriggeringRequest();

      field_SetTriggeringRequest.RequestHeader = DecodeRequestHeader(stream);

      field_SetTriggeringRequest.SubscriptionId = DecodeUInt32(stream);

      field_SetTriggeringRequest.TriggeringItemId = DecodeUInt32(stream);

      // The LinksToAdd count and elements must be fully consumed before the LinksToRemove count is
      // read, because the second count sits directly after the last added link.
      int field_LinksToAddArraySize = DecodeInt32(stream);

      if(field_LinksToAddArraySize >= 0)
      {
        field_SetTriggeringRequest.LinksToAdd = new UInt32[field_LinksToAddArraySize];
      }

      for(int i = 0; i < field_LinksToAddArraySize; i++)
      {
        field_SetTriggeringRequest.LinksToAdd[i] = DecodeUInt32(stream);
      }

      // Count for the second array, read only after the LinksToAdd loop finishes. A negative value
      // leaves LinksToRemove as constructed.
      int field_LinksToRemoveArraySize = DecodeInt32(stream);

      if(field_LinksToRemoveArraySize >= 0)
      {
        field_SetTriggeringRequest.LinksToRemove = new UInt32[field_LinksToRemoveArraySize];
      }

      for(int i = 0; i < field_LinksToRemoveArraySize; i++)
      {
        field_SetTriggeringRequest.LinksToRemove[i] = DecodeUInt32(stream);
      }

      return field_SetTriggeringRequest;
    }

    /// <summary>
    /// Writes four consecutive counted arrays after the header: add results, add diagnostics,
    /// remove results, remove diagnostics. The decoder reads them back in this exact sequence.
    /// </summary>
    public static void EncodeSetTriggeringResponse(SetTriggeringResponse obj, Stream stream)
    {
      if (obj == null) {obj = new SetTriggeringResponse();}

      EncodeResponseHeader(obj.ResponseHeader, stream);

      // Each of the four arrays uses the same rule: -1 for null, otherwise the length followed by
      // the elements.
      if (obj.AddResults == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.AddResults.Length, stream);
        for(int i = 0; i < obj.AddResults.Length; i++)
        {
          // The add results are written as Int32 values cast from StatusCodes.
          EncodeInt32((int)obj.AddResults[i], stream);
        }
      }

      if (obj.AddDiagnosticInfos == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.AddDiagnosticInfos.Length, stream);
        for(int i = 0; i < obj.AddDiagnosticInfos.Length; i++)
        {
          EncodeDiagnosticInfo(obj.AddDiagnosticInfos[i], stream);
        }
      }

      if (obj.RemoveResults == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.RemoveResults.Length, stream);
        for(int i = 0; i < obj.RemoveResults.Length; i++)
        {
          EncodeInt32((int)obj.RemoveResults[i], stream);
        }
      }

      if (obj.RemoveDiagnosticInfos == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.RemoveDiagnosticInfos.Length, stream);
        for(int i = 0; i < obj.RemoveDiagnosticInfos.Length; i++)
        {
          EncodeDiagnosticInfo(obj.RemoveDiagnosticInfos[i], stream);
        }
      }
    }

    /// <summary>
    /// Reads the header and then four counted arrays in the encoder's order. Each count is read as
    /// soon as the previous array's last element has been consumed.
    /// </summary>
    public static Opc.Types.SetTriggeringResponse DecodeSetTriggeringResponse(Stream stream)
    {
      SetTriggeringResponse field_SetTriggeringResponse = new SetTriggeringResponse();

      field_SetTriggeringResponse.ResponseHeader = DecodeResponseHeader(stream);

      int field_AddResultsArraySize = DecodeInt32(stream);

      if(field_AddResultsArraySize >= 0)
      {
        field_SetTriggeringResponse.AddResults = new StatusCodes[field_AddResultsArraySize];
      }

      for(int i = 0; i < field_AddResultsArraySize; i++)
      {
        field_SetTriggeringResponse.AddResults[i] = (StatusCodes)DecodeInt32(stream);
      }

      int field_AddDiagnosticInfosArraySize = DecodeInt32(stream);

      if(field_AddDiagnosticInfosArraySize >= 0)
      {
        field_SetTriggeringResponse.AddDiagnosticInfos = new Opc.Types.DiagnosticInfo[field_AddDiagnosticInfosArraySize];
      }

      for(int i = 0; i < field_AddDiagnosticInfosArraySize; i++)
      {
        field_SetTriggeringResponse.AddDiagnosticInfos[i] = DecodeDiagnosticInfo(stream);
      }

      int field_RemoveResultsArraySize = DecodeInt32(stream);

      if(field_RemoveResultsArraySize >= 0)
      {
        field_SetTriggeringResponse.RemoveResults = new StatusCodes[field_RemoveResultsArraySize];
      }

      for(int i = 0; i < field_RemoveResultsArraySize; i++)
      {
        field_SetTriggeringResponse.RemoveResults[i] = (StatusCodes)DecodeInt32(stream);
      }

      int field_RemoveDiagnosticInfosArraySize = DecodeInt32(stream);

      if(field_RemoveDiagnosticInfosArraySize >= 0)
      {
        field_SetTriggeringResponse.RemoveDiagnosticInfos = new Opc.Types.DiagnosticInfo[field_RemoveDiagnosticInfosArraySize];
      }

      for(int i = 0; i < field_RemoveDiagnosticInfosArraySize; i++)
      {
        field_SetTriggeringResponse.RemoveDiagnosticInfos[i] = DecodeDiagnosticInfo(stream);
      }

      return field_SetTriggeringResponse;
    }

    /// <summary>
    /// Writes three strings, a date, the compliance level as Int32, and a counted string array.
    /// This record is also emitted element by element from within EncodeSoftwareCertificate.
    /// </summary>
    public static void EncodeSupportedProfile(SupportedProfile obj, Stream stream)
    {
      if (obj == null) {obj = new SupportedProfile();}

      EncodeString(obj.OrganizationUri, stream);

      EncodeString(obj.ProfileId, stream);

      EncodeString(obj.ComplianceTool, stream);

      // ComplianceDate is delegated to EncodeDateTime, so its wire form is whatever that primitive
      // defines.
      EncodeDateTime(obj.ComplianceDate, stream);

      // The ComplianceLevel enum is stored as its Int32 value and cast back when decoding.
      EncodeInt32((int)obj.ComplianceLevel, stream);

      // A null UnsupportedUnitIds is written as count -1. A non-null array writes its length, then
      // one EncodeString per entry.
      if (obj.UnsupportedUnitIds == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.UnsupportedUnitIds.Length, stream);
        for(int i = 0; i < obj.UnsupportedUnitIds.Length; i++)
        {
          EncodeString(obj.UnsupportedUnitIds[i], stream);
        }
      }
    }

    /// <summary>
    /// Reads the SupportedProfile fields in encoder order. Every string and the date come from the
    /// shared stream position, so this call advances it past the entire record.
    /// </summary>
    public static Opc.Types.SupportedProfile DecodeSupportedProfile(Stream stream)
    {
      SupportedProfile field_SupportedProfile = new SupportedProfile();

      field_SupportedProfile.OrganizationUri = DecodeString(stream);

      field_SupportedProfile.ProfileId = DecodeString(stream);

      field_SupportedProfile.ComplianceTool = DecodeString(stream);

      field_SupportedProfile.ComplianceDate = DecodeDateTime(stream);

      // The Int32 is cast to ComplianceLevel without validation, so values outside the named
      // members pass through unchanged.
      field_SupportedProfile.ComplianceLevel = (ComplianceLevel)DecodeInt32(stream);

      int field_UnsupportedUnitIdsArraySize = DecodeInt32(stream);

      if(field_UnsupportedUnitIdsArraySize >= 0)
      {
        // Allocates the string array for a non-negative count. Each slot is then filled by
        // DecodeString in the loop below.
        field_SupportedProfile.UnsupportedUnitIds = new String[field_UnsupportedUnitIdsArraySize];
      }

      for(int i = 0; i < field_UnsupportedUnitIdsArraySize; i++)
      {
        field_SupportedProfile.UnsupportedUnitIds[i] = DecodeString(stream);
      }

      return field_SupportedProfile;
    }

    /// <summary>
    /// Writes nine scalar fields (seven strings and two dates, interleaved) and then the counted
    /// SupportedProfiles array. Each profile is written in full by EncodeSupportedProfile, so a
    /// certificate's byte length grows with its profiles.
    /// </summary>
    public static void EncodeSoftwareCertificate(SoftwareCertificate obj, Stream stream)
    {
      if (obj == null) {obj = new SoftwareCertificate();}

      EncodeString(obj.ProductName, stream);

      EncodeString(obj.ProductUri, stream);

      EncodeString(obj.VendorName, stream);

      EncodeString(obj.VendorProductCertificate, stream);

      EncodeString(obj.SoftwareVersion, stream);

      EncodeString(obj.BuildNumber, stream);

      EncodeDateTime(obj.BuildDate, stream);

      EncodeString(obj.IssuedBy, stream);

      EncodeDateTime(obj.IssueDate, stream);

      // When the array is non-null, each profile is nested inline right after the count. There are
      // no per-element length markers, so the reader relies on DecodeSupportedProfile consuming
      // exactly one profile's bytes.
      if (obj.SupportedProfiles == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.SupportedProfiles.Length, stream);
        for(int i = 0; i < obj.SupportedProfiles.Length; i++)
        {
          // A null element inside a non-null array is still written: EncodeSupportedProfile
          // substitutes a default profile. The reader therefore sees a default profile in that
          // slot, not null.
          EncodeSupportedProfile(obj.SupportedProfiles[i], stream);
        }
      }
    }

    /// <summary>
    /// Reads the nine scalar fields in encoder order, with BuildDate after BuildNumber and
    /// IssueDate after IssuedBy. It then reads the counted profile array.
    /// </summary>
    public static Opc.Types.SoftwareCertificate DecodeSoftwareCertificate(Stream stream)
    {
      SoftwareCertificate field_SoftwareCertificate = new SoftwareCertificate();

      field_SoftwareCertificate.ProductName = DecodeString(stream);

      field_SoftwareCertificate.ProductUri = DecodeString(stream);

      field_SoftwareCertificate.VendorName = DecodeString(stream);

      field_SoftwareCertificate.VendorProductCertificate = DecodeString(stream);

      field_SoftwareCertificate.SoftwareVersion = DecodeString(stream);

      field_SoftwareCertificate.BuildNumber = DecodeString(stream);

      field_SoftwareCertificate.BuildDate = DecodeDateTime(stream);

      field_SoftwareCertificate.IssuedBy = DecodeString(stream);

      field_SoftwareCertificate.IssueDate = DecodeDateTime(stream);

      // The profile count follows IssueDate directly. A negative value leaves SupportedProfiles as
      // constructed, and no profile bytes are read.
      int field_SupportedProfilesArraySize = DecodeInt32(stream);

      if(field_SupportedProfilesArraySize >= 0)
      {
        field_SoftwareCertificate.SupportedProfiles = new Opc.Types.SupportedProfile[field_SupportedProfilesArraySize];
      }

      for(int i = 0; i < field_SupportedProfilesArraySize; i++)
      {
        // Each call to DecodeSupportedProfile consumes one complete profile, including its own
        // nested string array, before the next element begins.
        field_SoftwareCertificate.SupportedProfiles[i] = DecodeSupportedProfile(stream);
      }

      return field_SoftwareCertificate;
    }

    /// <summary>
    /// Writes the status as an Int32, then a single DiagnosticInfo. Unlike the array fields, this
    /// DiagnosticInfo has no count prefix.
    /// </summary>
    public static void EncodeStatusChangeNotification(StatusChangeNotification obj, Stream stream)
    {
      if (obj == null) {obj = new StatusChangeNotification();}

      EncodeInt32((int)obj.Status, stream);

      EncodeDiagnosticInfo(obj.DiagnosticInfo, stream);
    }

    /// <summary>
    /// Decodes the two fields through an object initializer. C# evaluates member initializers in
    /// the order written, so Status is read from the stream before DiagnosticInfo, matching the
    /// encoder.
    /// </summary>
    public static Opc.Types.StatusChangeNotification DecodeStatusChangeNotification(Stream stream)
    {
      return new StatusChangeNotification() 
      {        
        Status = (StatusCodes)DecodeInt32(stream),
        
        DiagnosticInfo = DecodeDiagnosticInfo(stream)
        
      };
    }

    /// <summary>
    /// Writes a NodeId, a UInt32 id, a byte priority, a double interval, a boolean, and then a long
    /// run of UInt32 counters. The order is the only thing that tells the fields apart on the wire,
    /// because none of them carries a tag.
    /// </summary>
    public static void EncodeSubscriptionDiagnosticsDataType(SubscriptionDiagnosticsDataType obj, Stream stream)
    {
      if (obj == null) {obj = new SubscriptionDiagnosticsDataType();}

      // SessionId is written first, through EncodeNodeId. Its length depends on that primitive,
      // and every later field starts wherever it ends.
      EncodeNodeId(obj.SessionId, stream);

      EncodeUInt32(obj.SubscriptionId, stream);

      // Priority is written with EncodeByte, not as a 32-bit integer. Changing its type here
      // without changing DecodeSubscriptionDiagnosticsDataType would misalign every following
      // counter.
      EncodeByte(obj.Priority, stream);

      EncodeDouble(obj.PublishingInterval, stream);

      EncodeUInt32(obj.MaxKeepAliveCount, stream);

      EncodeUInt32(obj.MaxLifetimeCount, stream);

      EncodeUInt32(obj.MaxNotificationsPerPublish, stream);

      // PublishingEnabled sits between MaxNotificationsPerPublish and ModifyCount, not grouped
      // with the other scalars.
      EncodeBoolean(obj.PublishingEnabled, stream);

      EncodeUInt32(obj.ModifyCount, stream);

      EncodeUInt32(obj.EnableCount, stream);

      EncodeUInt32(obj.DisableCount, stream);

      EncodeUInt32(obj.RepublishRequestCount, stream);

      EncodeUInt32(obj.RepublishMessageRequestCount, stream);

      EncodeUInt32(obj.RepublishMessageCount, stream);

      EncodeUInt32(obj.TransferRequestCount, stream);

      EncodeUInt32(obj.TransferredToAltClientCount, stream);

      EncodeUInt32(obj.TransferredToSameClientCount, stream);

      EncodeUInt32(obj.PublishRequestCount, stream);

      EncodeUInt32(obj.DataChangeNotificationsCount, stream);

      EncodeUInt32(obj.EventNotificationsCount, stream);

      EncodeUInt32(obj.NotificationsCount, stream);

      EncodeUInt32(obj.LatePublishRequestCount, stream);

      EncodeUInt32(obj.CurrentKeepAliveCount, stream);

      EncodeUInt32(obj.CurrentLifetimeCount, stream);

      EncodeUInt32(obj.UnacknowledgedMessageCount, stream);

      EncodeUInt32(obj.DiscardedMessageCount, stream);

      EncodeUInt32(obj.MonitoredItemCount, stream);

      EncodeUInt32(obj.DisabledMonitoredItemCount, stream);

      EncodeUInt32(obj.MonitoringQueueOverflowCount, stream);

      EncodeUInt32(obj.NextSequenceNumber, stream);

      EncodeUInt32(obj.EventQueueOverFlowCount, stream);
    }

    /// <summary>
    /// Rebuilds the diagnostics record in one object initializer whose member order matches the
    /// encoder line for line. The initializer's left-to-right evaluation is what makes each
    /// DecodeUInt32 land on the right property, so reordering entries here silently swaps counter
    /// values.
    /// </summary>
    public static Opc.Types.SubscriptionDiagnosticsDataType DecodeSubscriptionDiagnosticsDataType(Stream stream)
    {
      return new SubscriptionDiagnosticsDataType() 
      {        
        SessionId = DecodeNodeId(stream),
        
        SubscriptionId = DecodeUInt32(stream),
        
        Priority = DecodeByte(stream),
        
        PublishingInterval = DecodeDouble(stream),
        
        MaxKeepAliveCount = DecodeUInt32(stream),
        
        MaxLifetimeCount = DecodeUInt32(stream),
        
        MaxNotificationsPerPublish = DecodeUInt32(stream),
        
        PublishingEnabled = DecodeBoolean(stream),
        
        ModifyCount = DecodeUInt32(stream),
        
        EnableCount = DecodeUInt32(stream),
        
        DisableCount = DecodeUInt32(stream),
        
        RepublishRequestCount = DecodeUInt32(stream),
        
        RepublishMessageRequestCount = DecodeUInt32(stream),
        
        RepublishMessageCount = DecodeUInt32(stream),
        
        TransferRequestCount = DecodeUInt32(stream),
        
        TransferredToAltClientCount = DecodeUInt32(stream),
        
        TransferredToSameClientCount = DecodeUInt32(stream),
        
        PublishRequestCount = DecodeUInt32(stream),
        
        DataChangeNotificationsCount = DecodeUInt32(stream),
        
        EventNotificationsCount = DecodeUInt32(stream),
        
        NotificationsCount = DecodeUInt32(stream),
        
        LatePublishRequestCount = DecodeUInt32(stream),
        
        CurrentKeepAliveCount = DecodeUInt32(stream),
        
        CurrentLifetimeCount = DecodeUInt32(stream),
        
        UnacknowledgedMessageCount = DecodeUInt32(stream),
        
        DiscardedMessageCount = DecodeUInt32(stream),
        
        MonitoredItemCount = DecodeUInt32(stream),
        
        DisabledMonitoredItemCount = DecodeUInt32(stream),
        
        MonitoringQueueOverflowCount = DecodeUInt32(stream),
        
        NextSequenceNumber = DecodeUInt32(stream),
        
        EventQueueOverFlowCount = DecodeUInt32(stream)
        
      };
    }

    /// <summary>
    /// Writes the header, a UInt32 TestId, a signed Int32 Iteration and a CompositeTestType input.
    /// Iteration uses the signed writer, while TestId uses the unsigned one.
    /// </summary>
    public static void EncodeTestStackExRequest(TestStackExRequest obj, Stream stream)
    {
      if (obj == null) {obj = new TestStackExRequest();}

      EncodeRequestHeader(obj.RequestHeader, stream);

      EncodeUInt32(obj.TestId, stream);

      EncodeInt32(obj.Iteration, stream);

      // The input structure is handed to EncodeCompositeTestType as a nested record, so its bytes
      // follow Iteration directly.
      EncodeCompositeTestType(obj.Input, stream);
    }

    /// <summary>
    /// Reads header, TestId, Iteration and Input in initializer order, which is the order
    /// EncodeTestStackExRequest writes them.
    /// </summary>
    public static Opc.Types.TestStackExRequest DecodeTestStackExRequest(Stream stream)
    {
      return new TestStackExRequest() 
      {        
        RequestHeader = DecodeRequestHeader(stream),
        
        TestId = DecodeUInt32(stream),
        
        Iteration = DecodeInt32(stream),
        
        Input = DecodeCompositeTestType(stream)
        
      };
    }

    /// <summary>
    /// Writes the response header followed by the composite Output record.
    /// </summary>
    public static void EncodeTestStackExResponse(TestStackExResponse obj, Stream stream)
    {
      if (obj == null) {obj = new TestStackExResponse();}

      EncodeResponseHeader(obj.ResponseHeader, stream);

      EncodeCompositeTestType(obj.Output, stream);
    }

    /// <summary>
    /// Decodes the header, then the composite Output, in the same two-step order as the encoder.
    /// </summary>
    public static Opc.Types.TestStackExResponse DecodeTestStackExResponse(Stream stream)
    {
      return new TestStackExResponse() 
      {        
        ResponseHeader = DecodeResponseHeader(stream),
        
        Output = DecodeCompositeTestType(stream)
        
      };
    }

    /// <summary>
    /// Same layout as EncodeTestStackExRequest except that Input is written as a Variant rather
    /// than a CompositeTestType. The two request types are therefore not interchangeable on the
    /// wire.
    /// </summary>
    public static void EncodeTestStackRequest(TestStackRequest obj, Stream stream)
    {
      if (obj == null) {obj = new TestStackRequest();}

      EncodeRequestHeader(obj.RequestHeader, stream);

      EncodeUInt32(obj.TestId, stream);

      EncodeInt32(obj.Iteration, stream);

      // The Variant's own encoding, including any type marker, comes from EncodeVariant.
      EncodeVariant(obj.Input, stream);
    }

    /// <summary>
    /// Reads header, TestId, Iteration and then a Variant input, in encoder order.
    /// </summary>
    public static Opc.Types.TestStackRequest DecodeTestStackRequest(Stream stream)
    {
      return new TestStackRequest() 
      {        
        RequestHeader = DecodeRequestHeader(stream),
        
        TestId = DecodeUInt32(stream),
        
        Iteration = DecodeInt32(stream),
        
        Input = DecodeVariant(stream)
        
      };
    }

    /// <summary>
    /// Writes the response header, then the Output Variant.
    /// </summary>
    public static void EncodeTestStackResponse(TestStackResponse obj, Stream stream)
    {
      if (obj == null) {obj = new TestStackResponse();}

      EncodeResponseHeader(obj.ResponseHeader, stream);

      EncodeVariant(obj.Output, stream);
    }

    /// <summary>
    /// Decodes the header, then the Output Variant.
    /// </summary>
    public static Opc.Types.TestStackResponse DecodeTestStackResponse(Stream stream)
    {
      return new TestStackResponse() 
      {        
        ResponseHeader = DecodeResponseHeader(stream),
        
        Output = DecodeVariant(stream)
        
      };
    }

    /// <summary>
    /// Writes the status as an Int32 and then a counted array. The AvailableSequenceNumbers entries
    /// are written with EncodeString, one per element.
    /// </summary>
    public static void EncodeTransferResult(TransferResult obj, Stream stream)
    {
      if (obj == null) {obj = new TransferResult();}

      EncodeInt32((int)obj.StatusCode, stream);

      if (obj.AvailableSequenceNumbers == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.AvailableSequenceNumbers.Length, stream);
        for(int i = 0; i < obj.AvailableSequenceNumbers.Length; i++)
        {
          // Each entry is written as a string, and DecodeTransferResult reads them back with
          // DecodeString, so the pair stays symmetric.
          EncodeString(obj.AvailableSequenceNumbers[i], stream);
        }
      }
    }

    /// <summary>
    /// Reads the status, then the counted string array. A negative count leaves
    /// AvailableSequenceNumbers as constructed.
    /// </summary>
    public static Opc.Types.TransferResult DecodeTransferResult(Stream stream)
    {
      TransferResult field_TransferResult = new TransferResult();

      field_TransferResult.StatusCode = (StatusCodes)DecodeInt32(stream);

      int field_AvailableSequenceNumbersArraySize = DecodeInt32(stream);

      if(field_AvailableSequenceNumbersArraySize >= 0)
      {
        field_TransferResult.AvailableSequenceNumbers = new String[field_AvailableSequenceNumbersArraySize];
      }

      for(int i = 0; i < field_AvailableSequenceNumbersArraySize; i++)
      {
        field_TransferResult.AvailableSequenceNumbers[i] = DecodeString(stream);
      }

      return field_TransferResult;
    }

    /// <summary>
    /// Writes the header, the counted SubscriptionIds array, and then the SendInitialValues flag.
    /// The boolean comes after the array, so its position depends on the array's length.
    /// </summary>
    public static void EncodeTransferSubscriptionsRequest(TransferSubscriptionsRequest obj, Stream stream)
    {
      if (obj == null) {obj = new TransferSubscriptionsRequest();}

      EncodeRequestHeader(obj.RequestHeader, stream);

      if (obj.SubscriptionIds == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.SubscriptionIds.Length, stream);
        for(int i = 0; i < obj.SubscriptionIds.Length; i++)
        {
          EncodeUInt32(obj.SubscriptionIds[i], stream);
        }
      }

      // This flag is written after the last subscription id, or directly after the -1 count when
      // the array is null.
      EncodeBoolean(obj.SendInitialValues, stream);
    }

    /// <summary>
    /// Reads the header, then the subscription ids, then the boolean, in the order
    /// EncodeTransferSubscriptionsRequest writes them.
    /// </summary>
    public static Opc.Types.TransferSubscriptionsRequest DecodeTransferSubscriptionsRequest(Stream stream)
    {
      TransferSubscriptionsRequest field_TransferSubscriptionsRequest = new TransferSubscriptionsRequest();

      field_TransferSubscriptionsRequest.RequestHeader = DecodeRequestHeader(stream);

      int field_SubscriptionIdsArraySize = DecodeInt32(stream);

      if(field_SubscriptionIdsArraySize >= 0)
      {
        field_TransferSubscriptionsRequest.SubscriptionIds = new UInt32[field_SubscriptionIdsArraySize];
      }

      for(int i = 0; i < field_SubscriptionIdsArraySize; i++)
      {
        field_TransferSubscriptionsRequest.SubscriptionIds[i] = DecodeUInt32(stream);
      }

      // This read is correct only once the loop above has consumed exactly as many UInt32 values
      // as the count stated. For ids {4, 5}, it reads the byte after the second id.
      field_TransferSubscriptionsRequest.SendInitialValues = DecodeBoolean(stream);

      return field_TransferSubscriptionsRequest;
    }

    /// <summary>
    /// Writes the header, a counted array of TransferResult records, and a counted DiagnosticInfo
    /// array.
    /// </summary>
    public static void EncodeTransferSubscriptionsResponse(TransferSubscriptionsResponse obj, Stream stream)
    {
      if (obj == null) {obj = new TransferSubscriptionsResponse();}

      EncodeResponseHeader(obj.ResponseHeader, stream);

      if (obj.Results == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.Results.Length, stream);
        for(int i = 0; i < obj.Results.Length; i++)
        {
          // Each result is nested in full through EncodeTransferResult, which writes its own inner
          // counted array. This places arrays inside an array with no outer byte length.
          EncodeTransferResult(obj.Results[i], stream);
        }
      }

      if (obj.DiagnosticInfos == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.DiagnosticInfos.Length, stream);
        for(int i = 0; i < obj.DiagnosticInfos.Length; i++)
        {
          EncodeDiagnosticInfo(obj.DiagnosticInfos[i], stream);
        }
      }
    }

    /// <summary>
    /// Reads the header and the two counted arrays. Each TransferResult is rebuilt by
    /// DecodeTransferResult, which consumes that result's inner string array before the next
    /// element.
    /// </summary>
    public static Opc.Types.TransferSubscriptionsResponse DecodeTransferSubscriptionsResponse(Stream stream)
    {
      TransferSubscriptionsResponse field_TransferSubscriptionsResponse = new TransferSubscriptionsResponse();

      field_TransferSubscriptionsResponse.ResponseHeader = DecodeResponseHeader(stream);

      int field_ResultsArraySize = DecodeInt32(stream);

      if(field_ResultsArraySize >= 0)
      {
        field_TransferSubscriptionsResponse.Results = new TransferResult[field_ResultsArraySize];
      }

      for(int i = 0; i < field_ResultsArraySize; i++)
      {
        field_TransferSubscriptionsResponse.Results[i] = DecodeTransferResult(stream);
      }

      int field_DiagnosticInfosArraySize = DecodeInt32(stream);

      if(field_DiagnosticInfosArraySize >= 0)
      {
        field_TransferSubscriptionsResponse.DiagnosticInfos = new Opc.Types.DiagnosticInfo[field_DiagnosticInfosArraySize];
      }

      for(int i = 0; i < field_DiagnosticInfosArraySize; i++)
      {
        field_TransferSubscriptionsResponse.DiagnosticInfos[i] = DecodeDiagnosticInfo(stream);
      }

      return field_TransferSubscriptionsResponse;
    }

    /// <summary>
    /// Writes the header and a counted BrowsePaths array, encoding each path through
    /// EncodeBrowsePath.
    /// </summary>
    public static void EncodeTranslateBrowsePathsToNodeIdsRequest(TranslateBrowsePathsToNodeIdsRequest obj, Stream stream)
    {
      if (obj == null) {obj = new TranslateBrowsePathsToNodeIdsRequest();}

      EncodeRequestHeader(obj.RequestHeader, stream);

      if (obj.BrowsePaths == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.BrowsePaths.Length, stream);
        for(int i = 0; i < obj.BrowsePaths.Length; i++)
        {
          EncodeBrowsePath(obj.BrowsePaths[i], stream);
        }
      }
    }

    /// <summary>
    /// Reads the header and the counted BrowsePath array in encoder order.
    /// </summary>
    public static Opc.Types.TranslateBrowsePathsToNodeIdsRequest DecodeTranslateBrowsePathsToNodeIdsRequest(Stream stream)
    {
      TranslateBrowsePathsToNodeIdsRequest field_TranslateBrowsePathsToNodeIdsRequest = new TranslateBrowsePathsToNodeIdsRequest();

      field_TranslateBrowsePathsToNodeIdsRequest.RequestHeader = DecodeRequestHeader(stream);

      int field_BrowsePathsArraySize = DecodeInt32(stream);

      if(field_BrowsePathsArraySize >= 0)
      {
        field_TranslateBrowsePathsToNodeIdsRequest.BrowsePaths = new Opc.Types.BrowsePath[field_BrowsePathsArraySize];
      }

      for(int i = 0; i < field_BrowsePathsArraySize; i++)
      {
        field_TranslateBrowsePathsToNodeIdsRequest.BrowsePaths[i] = DecodeBrowsePath(stream);
      }

      return field_TranslateBrowsePathsToNodeIdsRequest;
    }

    /// <summary>
    /// Writes the header, a counted array of BrowsePathResult records, then a counted
    /// DiagnosticInfo array. Each array is null-marked with -1 independently.
    /// </summary>
    public static void EncodeTranslateBrowsePathsToNodeIdsResponse(TranslateBrowsePathsToNodeIdsResponse obj, Stream stream)
    {
      if (obj == null) {obj = new TranslateBrowsePathsToNodeIdsResponse();}

      EncodeResponseHeader(obj.ResponseHeader, stream);

      if (obj.Results == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.Results.Length, stream);
        for(int i = 0; i < obj.Results.Length; i++)
        {
          EncodeBrowsePathResult(obj.Results[i], stream);
        }
      }

      if (obj.DiagnosticInfos == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.DiagnosticInfos.Length, stream);
        for(int i = 0; i < obj.DiagnosticInfos.Length; i++)
        {
          EncodeDiagnosticInfo(obj.DiagnosticInfos[i], stream);
        }
      }
    }

    /// <summary>
    /// Reads the header, then the results array, then the diagnostics array, consuming each result
    /// fully through DecodeBrowsePathResult before reading the next.
    /// </summary>
    public static Opc.Types.TranslateBrowsePathsToNodeIdsResponse DecodeTranslateBrowsePathsToNodeIdsResponse(Stream stream)
    {
      TranslateBrowsePathsToNodeIdsResponse field_TranslateBrowsePathsToNodeIdsResponse = new TranslateBrowsePathsToNodeIdsResponse();

      field_TranslateBrowsePathsToNodeIdsResponse.ResponseHeader = DecodeResponseHeader(stream);

      int field_ResultsArraySize = DecodeInt32(stream);

      if(field_ResultsArraySize >= 0)
      {
        field_TranslateBrowsePathsToNodeIdsResponse.Results = new Opc.Types.BrowsePathResult[field_ResultsArraySize];
      }

      for(int i = 0; i < field_ResultsArraySize; i++)
      {
        field_TranslateBrowsePathsToNodeIdsResponse.Results[i] = DecodeBrowsePathResult(stream);
      }

      int field_DiagnosticInfosArraySize = DecodeInt32(stream);

      if(field_DiagnosticInfosArraySize >= 0)
      {
        field_TranslateBrowsePathsToNodeIdsResponse.DiagnosticInfos = new Opc.Types.DiagnosticInfo[field_DiagnosticInfosArraySize];
      }

      for(int i = 0; i < field_DiagnosticInfosArraySize; i++)
      {
        field_TranslateBrowsePathsToNodeIdsResponse.DiagnosticInfos[i] = DecodeDiagnosticInfo(stream);
      }

      return field_TranslateBrowsePathsToNodeIdsResponse;
    }

    /// <summary>
    /// Writes the header and a counted array of NodeIds to unregister.
    /// </summary>
    public static void EncodeUnregisterNodesRequest(UnregisterNodesRequest obj, Stream stream)
    {
      if (obj == null) {obj = new UnregisterNodesRequest();}

      EncodeRequestHeader(obj.RequestHeader, stream);

      if (obj.NodesToUnregister == null)
      {
        EncodeInt32(-1, stream);
      }
      else
      {
        EncodeInt32(obj.NodesToUnregister.Length, stream);
        for(int i = 0; i < obj.NodesToUnregister.Length; i++)
        {
          EncodeNodeId(obj.NodesToUnregister[i], stream);
        }
      }
    }

    /// <summary>
    /// Reads the header and the counted NodeId array. A count of 0 yields an empty array rather
    /// than leaving the property as constructed.
    /// </summary>
    public static Opc.Types.UnregisterNodesRequest DecodeUnregisterNodesRequest(Stream stream)
    {
      UnregisterNodesRequest field_UnregisterNodesRequest = new UnregisterNodesRequest();

      field_UnregisterNodesRequest.RequestHeader = DecodeRequestHeader(stream);

      int field_NodesToUnregisterArraySize = DecodeInt32(stream);

      if(field_NodesToUnregisterArraySize >= 0)
      {
        field_UnregisterNodesRequest.NodesToUnregister = new Opc.Types.NodeId[field_NodesToUnregisterArraySize];
      }

      for(int i = 0; i < field_NodesToUnregisterArraySize; i++)
      {
        field_UnregisterNodesRequest.NodesToUnregister[i] = DecodeNodeId(stream);
      }

      return field_UnregisterNodesRequest;
    }

    /// <summary>
    /// The response carries nothing but its header, so a null object still produces a header built
    /// from default values.
    /// </summary>
    public static void EncodeUnregisterNodesResponse(UnregisterNodesResponse obj, Stream stream)
    {
      if (obj == null) {obj = new UnregisterNodesResponse();}

      EncodeResponseHeader(obj.ResponseHeader, stream);
    }

    /// <summary>
    /// Reads only the response header.
    /// </summary>
    public static Opc.Types.UnregisterNodesResponse DecodeUnregisterNodesResponse(Stream stream)
    {
      return new UnregisterNodesResponse() 
      {        
        ResponseHeader = DecodeResponseHeader(stream)
        
      };
    }

    /// <summary>
    /// Writes a NodeId, the PerformInsertReplace mode as an Int32, and a nested HistoryData value.
    /// </summary>
    public static void EncodeUpdateDataDetails(UpdateDataDetails obj, Stream stream)
    {
      if (obj == null) {obj = new UpdateDataDetails();}

      EncodeNodeId(obj.NodeId, stream);

      // HistoryUpdateMode is written as its numeric value and cast back from Int32 when decoding.
      EncodeInt32((int)obj.PerformInsertReplace, stream);

      EncodeHistoryData(obj.UpdateValue, stream);
    }

    /// <summary>
    /// Reads NodeId, the update mode and the HistoryData in initializer order, matching
    /// EncodeUpdateDataDetails.
    /// </summary>
    public static Opc.Types.UpdateDataDetails DecodeUpdateDataDetails(Stream stream)
    {
      return new UpdateDataDetails() 
      {        
        NodeId = DecodeNodeId(stream),
        
        PerformInsertReplace = (HistoryUpdateMode)DecodeInt32(stream),
        
        UpdateValue = DecodeHistoryData(stream)
        
      };
    }

    /// <summary>
    /// Same leading layout as EncodeUpdateDataDetails: a NodeId and then the update mode. After
    /// that come an EventFilter and an EventNotification instead of HistoryData.
    /// </summary>
    public static void EncodeUpdateEventDetails(UpdateEventDetails obj, Stream stream)
    {
      if (obj == null) {obj = new UpdateEventDetails();}

      EncodeNodeId(obj.NodeId, stream);

      EncodeInt32((int)obj.PerformInsertReplace, stream);

      // The filter is written before the event data, and DecodeUpdateEventDetails relies on this
      // order.
      EncodeEventFilter(obj.Filter, stream);

      EncodeEventNotification(obj.EventData, stream);
    }

    /// <summary>
    /// Reads NodeId, mode, filter and event data in the encoder's order through the initializer.
    /// </summary>
    public static Opc.Types.UpdateEventDetails DecodeUpdateEventDetails(Stream stream)
    {
      return new UpdateEventDetails() 
      {        
        NodeId = DecodeNodeId(stream),
        
        PerformInsertReplace = (HistoryUpdateMode)DecodeInt32(stream),
        
        Filter = DecodeEventFilter(stream),
        
        EventData = DecodeEventNotification(stream)
        
      };
    }

    /// <summary>
    /// Writes only the PolicyId string. The byte layout is identical to
    /// EncodeAnonymousIdentityToken, so the bytes alone do not show which token type was written.
    /// </summary>
    public static void EncodeUserIdentityToken(UserIdentityToken obj, Stream stream)
    {
      if (obj == null) {obj = new UserIdentityToken();}

      EncodeString(obj.PolicyId, stream);
    }

    /// <summary>
    /// Reads a single string into PolicyId.
    /// </summary>
    public static Opc.Types.UserIdentityToken DecodeUserIdentityToken(Stream stream)
    {
      return new UserIdentityToken() 
      {        
        PolicyId = DecodeString(stream)
        
      };
    }

    /// <summary>
    /// Writes only PolicyId, the same single-string layout as the base UserIdentityToken encoder.
    /// </summary>
    public static void EncodeAnonymousIdentityToken(AnonymousIdentityToken obj, Stream stream)
    {
      if (obj == null) {obj = new AnonymousIdentityToken();}

      EncodeString(obj.PolicyId, stream);
    }

    /// <summary>
    /// Reads the single PolicyId string into a new AnonymousIdentityToken. The caller decides which
    /// token type to build, because the stream carries no type marker here.
    /// </summary>
    public static Opc.Types.AnonymousIdentityToken DecodeAnonymousIdentityToken(Stream stream)
    {
      return new AnonymousIdentityToken() 
      {        
        PolicyId = DecodeString(stream)
        
      };
    }

  }
}

using System;
using System.IO;

using Opc.Types;

namespace Opc.Serializing
{
    /// <summary>
    /// Provides methods to serialize and deserialize.
    /// </summary>
    public partial class Serialize
    {
		/// <summary>
		/// Fields are written in a fixed order with no tags or names. DecodeRequestHeader must read
		/// them in exactly this order, and adding, removing or reordering a field here without the
		/// same change there shifts every later field.
		/// </summary>
		public static void EncodeRequestHeader(RequestHeader obj, Stream stream)
		{
			// A null header is written as a default RequestHeader, so the decoder gets a full
			// record instead of a missing one. Every Encode method in this class follows the same
			// rule.
			if (obj == null) obj = new RequestHeader();

			// Encode 'AuthenticationToken' (NodeId).
			EncodeNodeId(obj.AuthenticationToken, stream);
			
			// Encode 'Timestamp' (DateTime).
			EncodeDateTime(obj.Timestamp, stream);
			
			// Encode 'RequestHandle' (UInt32).
			EncodeUInt32(obj.RequestHandle, stream);
			
			// Encode 'ReturnDiagnostics' (UInt32).
			EncodeUInt32(obj.ReturnDiagnostics, stream);
			
			// Encode 'AuditEntryId' (String).
			EncodeString(obj.AuditEntryId, stream);
			
			// Encode 'TimeoutHint' (UInt32).
			EncodeUInt32(obj.TimeoutHint, stream);
			
			// Encode 'AdditionalHeader' (ExtensionObject).
			EncodeExtensionObject(obj.AdditionalHeader, stream);
			
		}

		/// <summary>
		/// Always returns a new object and never null, even when null was encoded, because the
		/// encoder wrote default values in that case.
		/// </summary>
		public static RequestHeader DecodeRequestHeader(Stream stream)
		{
			RequestHeader obj = new RequestHeader();
			
			// Decode 'AuthenticationToken' (NodeId).
			obj.AuthenticationToken = DecodeNodeId(stream);
			
			// Decode 'Timestamp' (DateTime).
			obj.Timestamp = DecodeDateTime(stream);
			
			// Decode 'RequestHandle' (UInt32).
			obj.RequestHandle = DecodeUInt32(stream);
			
			// Decode 'ReturnDiagnostics' (UInt32).
			obj.ReturnDiagnostics = DecodeUInt32(stream);
			
			// Decode 'AuditEntryId' (String).
			obj.AuditEntryId = DecodeString(stream);
			
			// Decode 'TimeoutHint' (UInt32).
			obj.TimeoutHint = DecodeUInt32(stream);
			
			// Decode 'AdditionalHeader' (ExtensionObject).
			obj.AdditionalHeader = DecodeExtensionObject(stream);
			
		// Exactly the bytes written by EncodeRequestHeader have now been consumed, so the stream
		// sits at the start of the next field of the enclosing message.
		return obj;}
		
		/// <summary>
		/// Algorithm comes before Signature; DecodeSignatureData relies on this order.
		/// </summary>
		public static void EncodeSignatureData(SignatureData obj, Stream stream)
		{
			if (obj == null) obj = new SignatureData();

			// Encode 'Algorithm' (String).
			EncodeString(obj.Algorithm, stream);
			
			// Encode 'Signature' (ByteString).
			EncodeByteString(obj.Signature, stream);
			
		}

		public static SignatureData DecodeSignatureData(Stream stream)
		{
			SignatureData obj = new SignatureData();
			
			// Decode 'Algorithm' (String).
			obj.Algorithm = DecodeString(stream);
			
			// Decode 'Signature' (ByteString).
			obj.Signature = DecodeByteString(stream);
			
		return obj;}
		
		/// <summary>
		/// Both fields are byte strings written back to back. Swapping them would still decode
		/// without error but exchange their contents, so the order matters.
		/// </summary>
		public static void EncodeSignedSoftwareCertificate(SignedSoftwareCertificate obj, Stream stream)
		{
			if (obj == null) obj = new SignedSoftwareCertificate();

			// Encode 'CertificateData' (ByteString).
			EncodeByteString(obj.CertificateData, stream);
			
			// Encode 'Signature' (ByteString).
			EncodeByteString(obj.Signature, stream);
			
		}

		public static SignedSoftwareCertificate DecodeSignedSoftwareCertificate(Stream stream)
		{
			SignedSoftwareCertificate obj = new SignedSoftwareCertificate();
			
			// Decode 'CertificateData' (ByteString).
			obj.CertificateData = DecodeByteString(stream);
			
			// Decode 'Signature' (ByteString).
			obj.Signature = DecodeByteString(stream);
			
		return obj;}
		
		/// <summary>
		/// The layout is header, client signature, certificate array, locale array, identity token,
		/// then token signature. DecodeActivateSessionRequest reads the same sequence.
		/// </summary>
		public static void EncodeActivateSessionRequest(ActivateSessionRequest obj, Stream stream)
		{
			// A null request is written as a default request, so a header and signatures with
			// default values are still emitted.
			if (obj == null) obj = new ActivateSessionRequest();

			// Encode 'RequestHeader' (RequestHeader).
			EncodeRequestHeader(obj.RequestHeader, stream);
			
			// Encode 'ClientSignature' (SignatureData).
			EncodeSignatureData(obj.ClientSignature, stream);
			
			// Encode 'ClientSoftwareCertificates' (SignedSoftwareCertificate).
			if (obj.ClientSoftwareCertificates == null)
			{
				// A null array is written as length -1 and an empty array as length 0, so the
				// decoder can tell the two apart.
				EncodeInt32(-1, stream);
			}
			else
			{
			    // The element count comes first. The decoder reads exactly this many elements, so
			    // it must equal the number written by the loop below.
			    EncodeInt32(obj.ClientSoftwareCertificates.Length, stream);
			    
			    for (int ii = 0; ii < obj.ClientSoftwareCertificates.Length; ii++)
				{
					// Encode 'ClientSoftwareCertificates[ii]' (SignedSoftwareCertificate).
					EncodeSignedSoftwareCertificate(obj.ClientSoftwareCertificates[ii], stream);
					
			}
			}
			
			// Encode 'LocaleIds' (String).
			if (obj.LocaleIds == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.LocaleIds.Length, stream);
			    
			    for (int jj = 0; jj < obj.LocaleIds.Length; jj++)
				{
					// Encode 'LocaleIds[jj]' (String).
					EncodeString(obj.LocaleIds[jj], stream);
					
			}
			}
			
			// Encode 'UserIdentityToken' (ExtensionObject).
			EncodeExtensionObject(obj.UserIdentityToken, stream);
			
			// Encode 'UserTokenSignature' (SignatureData).
			EncodeSignatureData(obj.UserTokenSignature, stream);
			
		}

		/// <summary>
		/// Each nested record and array is read in place from the stream, so a failure partway
		/// through leaves the stream positioned inside the message.
		/// </summary>
		public static ActivateSessionRequest DecodeActivateSessionRequest(Stream stream)
		{
			ActivateSessionRequest obj = new ActivateSessionRequest();
			
			// Decode 'RequestHeader' (RequestHeader).
			obj.RequestHeader = DecodeRequestHeader(stream);
			
			// Decode 'ClientSignature' (SignatureData).
			obj.ClientSignature = DecodeSignatureData(stream);
			
			// Decode 'ClientSoftwareCertificates' (SignedSoftwareCertificate).
			Int32 noOfClientSoftwareCertificates = DecodeInt32(stream);
			// Must run before the allocation below. Every array decoder keeps this order: read
			// count, check it, allocate, then read elements.
			CheckArrayLength(noOfClientSoftwareCertificates, stream);

			// A count of -1 leaves the property null, mirroring how the encoder writes a null
			// array. Any other negative count also leaves it null and reads no elements, so -5
			// decodes the same as -1.
			if (noOfClientSoftwareCertificates >= 0)
			{
				obj.ClientSoftwareCertificates = new SignedSoftwareCertificate[noOfClientSoftwareCertificates];
			}

			// With a negative count this loop never runs, so the null property is never indexed.
			for (int ii = 0; ii < noOfClientSoftwareCertificates; ii++)
			{
				obj.ClientSoftwareCertificates[ii] = DecodeSignedSoftwareCertificate(stream);
				
			}
			
			// Decode 'LocaleIds' (String).
			Int32 noOfLocaleIds = DecodeInt32(stream);
			CheckArrayLength(noOfLocaleIds, stream);

			if (noOfLocaleIds >= 0)
			{
				obj.LocaleIds = new String[noOfLocaleIds];
			}

			for (int jj = 0; jj < noOfLocaleIds; jj++)
			{
				obj.LocaleIds[jj] = DecodeString(stream);
				
			}
			
			// Decode 'UserIdentityToken' (ExtensionObject).
			obj.UserIdentityToken = DecodeExtensionObject(stream);
			
			// Decode 'UserTokenSignature' (SignatureData).
			obj.UserTokenSignature = DecodeSignatureData(stream);
			
		return obj;}
		
		/// <summary>
		/// ServiceResult is written as an Int32 between RequestHandle and ServiceDiagnostics, and
		/// this order must match DecodeResponseHeader.
		/// </summary>
		public static void EncodeResponseHeader(ResponseHeader obj, Stream stream)
		{
			if (obj == null) obj = new ResponseHeader();

			// Encode 'Timestamp' (DateTime).
			EncodeDateTime(obj.Timestamp, stream);
			
			// Encode 'RequestHandle' (UInt32).
			EncodeUInt32(obj.RequestHandle, stream);
			
			// Encode 'ServiceResult' (StatusCode).
			EncodeInt32((Int32)(UInt32)obj.ServiceResult, stream);
			
			// Encode 'ServiceDiagnostics' (DiagnosticInfo).
			EncodeDiagnosticInfo(obj.ServiceDiagnostics, stream);
			
			// Encode 'StringTable' (String).
			if (obj.StringTable == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.StringTable.Length, stream);
			    
			    for (int ii = 0; ii < obj.StringTable.Length; ii++)
				{
					// Encode 'StringTable[ii]' (String).
					EncodeString(obj.StringTable[ii], stream);
					
			}
			}
			
			// Encode 'AdditionalHeader' (ExtensionObject).
			EncodeExtensionObject(obj.AdditionalHeader, stream);
			
		}

		/// <summary>
		/// Mirrors EncodeResponseHeader field for field.
		/// </summary>
		public static ResponseHeader DecodeResponseHeader(Stream stream)
		{
			ResponseHeader obj = new ResponseHeader();
			
			// Decode 'Timestamp' (DateTime).
			obj.Timestamp = DecodeDateTime(stream);
			
			// Decode 'RequestHandle' (UInt32).
			obj.RequestHandle = DecodeUInt32(stream);
			
			// Decode 'ServiceResult' (StatusCode).
			obj.ServiceResult = (StatusCodes)(UInt32)DecodeInt32(stream);
			
			// Decode 'ServiceDiagnostics' (DiagnosticInfo).
			obj.ServiceDiagnostics = DecodeDiagnosticInfo(stream);
			
			// Decode 'StringTable' (String).
			Int32 noOfStringTable = DecodeInt32(stream);
			CheckArrayLength(noOfStringTable, stream);

			if (noOfStringTable >= 0)
			{
				obj.StringTable = new String[noOfStringTable];
			}

			for (int ii = 0; ii < noOfStringTable; ii++)
			{
				obj.StringTable[ii] = DecodeString(stream);
				
			}
			
			// Decode 'AdditionalHeader' (ExtensionObject).
			obj.AdditionalHeader = DecodeExtensionObject(stream);
			
		return obj;}
		
		/// <summary>
		/// ServerNonce sits between the header and the Results array. Results and DiagnosticInfos
		/// are independent arrays, each with its own length prefix.
		/// </summary>
		public static void EncodeActivateSessionResponse(ActivateSessionResponse obj, Stream stream)
		{
			if (obj == null) obj = new ActivateSessionResponse();

			// Encode 'ResponseHeader' (ResponseHeader).
			EncodeResponseHeader(obj.ResponseHeader, stream);
			
			// Encode 'ServerNonce' (ByteString).
			EncodeByteString(obj.ServerNonce, stream);
			
			// Encode 'Results' (StatusCode).
			if (obj.Results == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Results.Length, stream);
			    
			    for (int ii = 0; ii < obj.Results.Length; ii++)
				{
					// Encode 'Results[ii]' (StatusCode).
					EncodeInt32((Int32)(UInt32)obj.Results[ii], stream);
					
			}
			}
			
			// Encode 'DiagnosticInfos' (DiagnosticInfo).
			if (obj.DiagnosticInfos == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.DiagnosticInfos.Length, stream);
			    
			    for (int jj = 0; jj < obj.DiagnosticInfos.Length; jj++)
				{
					// Encode 'DiagnosticInfos[jj]' (DiagnosticInfo).
					EncodeDiagnosticInfo(obj.DiagnosticInfos[jj], stream);
					
			}
			}
			
		}

		/// <summary>
		/// Results and DiagnosticInfos are checked and allocated separately, so one may be null
		/// while the other is empty or filled.
		/// </summary>
		public static ActivateSessionResponse DecodeActivateSessionResponse(Stream stream)
		{
			ActivateSessionResponse obj = new ActivateSessionResponse();
			
			// Decode 'ResponseHeader' (ResponseHeader).
			obj.ResponseHeader = DecodeResponseHeader(stream);
			
			// Decode 'ServerNonce' (ByteString).
			obj.ServerNonce = DecodeByteString(stream);
			
			// Decode 'Results' (StatusCode).
			Int32 noOfResults = DecodeInt32(stream);
			CheckArrayLength(noOfResults, stream);

			if (noOfResults >= 0)
			{
				// Status codes go onto the wire as Int32 and are turned back through UInt32 into
				// StatusCodes, so the bit pattern survives unchanged. For example 0x80000000 is
				// written as -2147483648 and decodes back to 0x80000000.
				obj.Results = new StatusCodes[noOfResults];
			}

			for (int ii = 0; ii < noOfResults; ii++)
			{
				// The cast through UInt32 keeps the raw bits of the Int32. Casting straight to a
				// signed value would not match how the encoder produced it.
				obj.Results[ii] = (StatusCodes)(UInt32)DecodeInt32(stream);
				
			}
			
			// Decode 'DiagnosticInfos' (DiagnosticInfo).
			Int32 noOfDiagnosticInfos = DecodeInt32(stream);
			CheckArrayLength(noOfDiagnosticInfos, stream);

			if (noOfDiagnosticInfos >= 0)
			{
				obj.DiagnosticInfos = new DiagnosticInfo[noOfDiagnosticInfos];
			}

			for (int jj = 0; jj < noOfDiagnosticInfos; jj++)
			{
				obj.DiagnosticInfos[jj] = DecodeDiagnosticInfo(stream);
				
			}
			
		return obj;}
		
		/// <summary>
		/// NodeClass is written as its Int32 value. DecodeAddNodesItem casts that Int32 back
		/// without range checking, so an unknown value decodes to an enum value with no name.
		/// </summary>
		public static void EncodeAddNodesItem(AddNodesItem obj, Stream stream)
		{
			if (obj == null) obj = new AddNodesItem();

			// Encode 'ParentNodeId' (ExpandedNodeId).
			EncodeExpandedNodeId(obj.ParentNodeId, stream);
			
			// Encode 'ReferenceTypeId' (NodeId).
			EncodeNodeId(obj.ReferenceTypeId, stream);
			
			// Encode 'RequestedNewNodeId' (ExpandedNodeId).
			EncodeExpandedNodeId(obj.RequestedNewNodeId, stream);
			
			// Encode 'BrowseName' (QualifiedName).
			EncodeQualifiedName(obj.BrowseName, stream);
			
			// Encode 'NodeClass' (Int32).
			EncodeInt32((Int32)obj.NodeClass, stream);
			
			// Encode 'NodeAttributes' (ExtensionObject).
			EncodeExtensionObject(obj.NodeAttributes, stream);
			
			// Encode 'TypeDefinition' (ExpandedNodeId).
			EncodeExpandedNodeId(obj.TypeDefinition, stream);
			
		}

		/// <summary>
		/// Three ExpandedNodeIds and one NodeId are interleaved here. Reading the reference type
		/// with the expanded decoder, or the reverse, would misread every later field.
		/// </summary>
		public static AddNodesItem DecodeAddNodesItem(Stream stream)
		{
			AddNodesItem obj = new AddNodesItem();
			
			// Decode 'ParentNodeId' (ExpandedNodeId).
			obj.ParentNodeId = DecodeExpandedNodeId(stream);
			
			// Decode 'ReferenceTypeId' (NodeId).
			obj.ReferenceTypeId = DecodeNodeId(stream);
			
			// Decode 'RequestedNewNodeId' (ExpandedNodeId).
			obj.RequestedNewNodeId = DecodeExpandedNodeId(stream);
			
			// Decode 'BrowseName' (QualifiedName).
			obj.BrowseName = DecodeQualifiedName(stream);
			
			// Decode 'NodeClass' (NodeClass).
			obj.NodeClass = (NodeClass)DecodeInt32(stream);
			
			// Decode 'NodeAttributes' (ExtensionObject).
			obj.NodeAttributes = DecodeExtensionObject(stream);
			
			// Decode 'TypeDefinition' (ExpandedNodeId).
			obj.TypeDefinition = DecodeExpandedNodeId(stream);
			
		return obj;}
		
		/// <summary>
		/// A null NodesToAdd is written as -1, and each null element inside the array is written as
		/// a default AddNodesItem rather than being skipped. The count therefore always matches the
		/// number of records that follow.
		/// </summary>
		public static void EncodeAddNodesRequest(AddNodesRequest obj, Stream stream)
		{
			if (obj == null) obj = new AddNodesRequest();

			// Encode 'RequestHeader' (RequestHeader).
			EncodeRequestHeader(obj.RequestHeader, stream);
			
			// Encode 'NodesToAdd' (AddNodesItem).
			if (obj.NodesToAdd == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.NodesToAdd.Length, stream);
			    
			    for (int ii = 0; ii < obj.NodesToAdd.Length; ii++)
				{
					// Encode 'NodesToAdd[ii]' (AddNodesItem).
					EncodeAddNodesItem(obj.NodesToAdd[ii], stream);
					
			}
			}
			
		}

		/// <summary>
		/// Each element decodes to a new AddNodesItem, so a null element from the encoder comes
		/// back as a default record and not as null.
		/// </summary>
		public static AddNodesRequest DecodeAddNodesRequest(Stream stream)
		{
			AddNodesRequest obj = new AddNodesRequest();
			
			// Decode 'RequestHeader' (RequestHeader).
			obj.RequestHeader = DecodeRequestHeader(stream);
			
			// Decode 'NodesToAdd' (AddNodesItem).
			Int32 noOfNodesToAdd = DecodeInt32(stream);
			CheckArrayLength(noOfNodesToAdd, stream);

			if (noOfNodesToAdd >= 0)
			{
				obj.NodesToAdd = new AddNodesItem[noOfNodesToAdd];
			}

			for (int ii = 0; ii < noOfNodesToAdd; ii++)
			{
				obj.NodesToAdd[ii] = DecodeAddNodesItem(stream);
				
			}
			
		return obj;}
		
		/// <summary>
		/// The status code comes before the node id, written through UInt32 so the raw bits are
		/// kept.
		/// </summary>
		public static void EncodeAddNodesResult(AddNodesResult obj, Stream stream)
		{
			if (obj == null) obj = new AddNodesResult();

			// Encode 'StatusCode' (StatusCode).
			EncodeInt32((Int32)(UInt32)obj.StatusCode, stream);
			
			// Encode 'AddedNodeId' (NodeId).
			EncodeNodeId(obj.AddedNodeId, stream);
			
		}

		/// <summary>
		/// Mirrors EncodeAddNodesResult, reading the status bits back through UInt32.
		/// </summary>
		public static AddNodesResult DecodeAddNodesResult(Stream stream)
		{
			AddNodesResult obj = new AddNodesResult();
			
			// Decode 'StatusCode' (StatusCode).
			obj.StatusCode = (StatusCodes)(UInt32)DecodeInt32(stream);
			
			// Decode 'AddedNodeId' (NodeId).
			obj.AddedNodeId = DecodeNodeId(stream);
			
		return obj;}
		
		/// <summary>
		/// The same layout as the other responses: header, then a Results array, then a
		/// DiagnosticInfos array.
		/// </summary>
		public static void EncodeAddNodesResponse(AddNodesResponse obj, Stream stream)
		{
			if (obj == null) obj = new AddNodesResponse();

			// Encode 'ResponseHeader' (ResponseHeader).
			EncodeResponseHeader(obj.ResponseHeader, stream);
			
			// Encode 'Results' (AddNodesResult).
			if (obj.Results == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Results.Length, stream);
			    
			    for (int ii = 0; ii < obj.Results.Length; ii++)
				{
					// Encode 'Results[ii]' (AddNodesResult).
					EncodeAddNodesResult(obj.Results[ii], stream);
					
			}
			}
			
			// Encode 'DiagnosticInfos' (DiagnosticInfo).
			if (obj.DiagnosticInfos == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.DiagnosticInfos.Length, stream);
			    
			    for (int jj = 0; jj < obj.DiagnosticInfos.Length; jj++)
				{
					// Encode 'DiagnosticInfos[jj]' (DiagnosticInfo).
					EncodeDiagnosticInfo(obj.DiagnosticInfos[jj], stream);
					
			}
			}
			
		}

		/// <summary>
		/// Each array goes through the same check, allocate and read sequence as every other array
		/// decoder.
		/// </summary>
		public static AddNodesResponse DecodeAddNodesResponse(Stream stream)
		{
			AddNodesResponse obj = new AddNodesResponse();
			
			// Decode 'ResponseHeader' (ResponseHeader).
			obj.ResponseHeader = DecodeResponseHeader(stream);
			
			// Decode 'Results' (AddNodesResult).
			Int32 noOfResults = DecodeInt32(stream);
			CheckArrayLength(noOfResults, stream);

			if (noOfResults >= 0)
			{
				obj.Results = new AddNodesResult[noOfResults];
			}

			for (int ii = 0; ii < noOfResults; ii++)
			{
				obj.Results[ii] = DecodeAddNodesResult(stream);
				
			}
			
			// Decode 'DiagnosticInfos' (DiagnosticInfo).
			Int32 noOfDiagnosticInfos = DecodeInt32(stream);
			CheckArrayLength(noOfDiagnosticInfos, stream);

			if (noOfDiagnosticInfos >= 0)
			{
				obj.DiagnosticInfos = new DiagnosticInfo[noOfDiagnosticInfos];
			}

			for (int jj = 0; jj < noOfDiagnosticInfos; jj++)
			{
				obj.DiagnosticInfos[jj] = DecodeDiagnosticInfo(stream);
				
			}
			
		return obj;}
		
		/// <summary>
		/// IsForward is a single Boolean placed between the reference type and the target server
		/// URI. TargetNodeClass is written last as its Int32 value.
		/// </summary>
		public static void EncodeAddReferencesItem(AddReferencesItem obj, Stream stream)
		{
			if (obj == null) obj = new AddReferencesItem();

			// Encode 'SourceNodeId' (NodeId).
			EncodeNodeId(obj.SourceNodeId, stream);
			
			// Encode 'ReferenceTypeId' (NodeId).
			EncodeNodeId(obj.ReferenceTypeId, stream);
			
			// Encode 'IsForward' (Boolean).
			EncodeBoolean(obj.IsForward, stream);
			
			// Encode 'TargetServerUri' (String).
			EncodeString(obj.TargetServerUri, stream);
			
			// Encode 'TargetNodeId' (ExpandedNodeId).
			EncodeExpandedNodeId(obj.TargetNodeId, stream);
			
			// Encode 'TargetNodeClass' (Int32).
			EncodeInt32((Int32)obj.TargetNodeClass, stream);
			
		}

		/// <summary>
		/// TargetNodeClass is cast from Int32 without validation, matching how it was written.
		/// </summary>
		public static AddReferencesItem DecodeAddReferencesItem(Stream stream)
		{
			AddReferencesItem obj = new AddReferencesItem();
			
			// Decode 'SourceNodeId' (NodeId).
			obj.SourceNodeId = DecodeNodeId(stream);
			
			// Decode 'ReferenceTypeId' (NodeId).
			obj.ReferenceTypeId = DecodeNodeId(stream);
			
			// Decode 'IsForward' (Boolean).
			obj.IsForward = DecodeBoolean(stream);
			
			// Decode 'TargetServerUri' (String).
			obj.TargetServerUri = DecodeString(stream);
			
			// Decode 'TargetNodeId' (ExpandedNodeId).
			obj.TargetNodeId = DecodeExpandedNodeId(stream);
			
			// Decode 'TargetNodeClass' (NodeClass).
			obj.TargetNodeClass = (NodeClass)DecodeInt32(stream);
			
		return obj;}
		
		/// <summary>
		/// ReferencesToAdd is written as -1 when null. Null elements are written as default items.
		/// </summary>
		public static void EncodeAddReferencesRequest(AddReferencesRequest obj, Stream stream)
		{
			if (obj == null) obj = new AddReferencesRequest();

			// Encode 'RequestHeader' (RequestHeader).
			EncodeRequestHeader(obj.RequestHeader, stream);
			
			// Encode 'ReferencesToAdd' (AddReferencesItem).
			if (obj.ReferencesToAdd == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.ReferencesToAdd.Length, stream);
			    
			    for (int ii = 0; ii < obj.ReferencesToAdd.Length; ii++)
				{
					// Encode 'ReferencesToAdd[ii]' (AddReferencesItem).
					EncodeAddReferencesItem(obj.ReferencesToAdd[ii], stream);
					
			}
			}
			
		}

		/// <summary>
		/// Mirrors EncodeAddReferencesRequest.
		/// </summary>
		public static AddReferencesRequest DecodeAddReferencesRequest(Stream stream)
		{
			AddReferencesRequest obj = new AddReferencesRequest();
			
			// Decode 'RequestHeader' (RequestHeader).
			obj.RequestHeader = DecodeRequestHeader(stream);
			
			// Decode 'ReferencesToAdd' (AddReferencesItem).
			Int32 noOfReferencesToAdd = DecodeInt32(stream);
			CheckArrayLength(noOfReferencesToAdd, stream);

			if (noOfReferencesToAdd >= 0)
			{
				obj.ReferencesToAdd = new AddReferencesItem[noOfReferencesToAdd];
			}

			for (int ii = 0; ii < noOfReferencesToAdd; ii++)
			{
				obj.ReferencesToAdd[ii] = DecodeAddReferencesItem(stream);
				
			}
			
		return obj;}
		
		/// <summary>
		/// Results here are plain status codes, not records, and each is written as an Int32
		/// carrying the UInt32 bits.
		/// </summary>
		public static void EncodeAddReferencesResponse(AddReferencesResponse obj, Stream stream)
		{
			if (obj == null) obj = new AddReferencesResponse();

			// Encode 'ResponseHeader' (ResponseHeader).
			EncodeResponseHeader(obj.ResponseHeader, stream);
			
			// Encode 'Results' (StatusCode).
			if (obj.Results == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Results.Length, stream);
			    
			    for (int ii = 0; ii < obj.Results.Length; ii++)
				{
					// Encode 'Results[ii]' (StatusCode).
					EncodeInt32((Int32)(UInt32)obj.Results[ii], stream);
					
			}
			}
			
			// Encode 'DiagnosticInfos' (DiagnosticInfo).
			if (obj.DiagnosticInfos == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.DiagnosticInfos.Length, stream);
			    
			    for (int jj = 0; jj < obj.DiagnosticInfos.Length; jj++)
				{
					// Encode 'DiagnosticInfos[jj]' (DiagnosticInfo).
					EncodeDiagnosticInfo(obj.DiagnosticInfos[jj], stream);
					
			}
			}
			
		}

		/// <summary>
		/// Mirrors EncodeAddReferencesResponse.
		/// </summary>
		public static AddReferencesResponse DecodeAddReferencesResponse(Stream stream)
		{
			AddReferencesResponse obj = new AddReferencesResponse();
			
			// Decode 'ResponseHeader' (ResponseHeader).
			obj.ResponseHeader = DecodeResponseHeader(stream);
			
			// Decode 'Results' (StatusCode).
			Int32 noOfResults = DecodeInt32(stream);
			CheckArrayLength(noOfResults, stream);

			if (noOfResults >= 0)
			{
				obj.Results = new StatusCodes[noOfResults];
			}

			for (int ii = 0; ii < noOfResults; ii++)
			{
				obj.Results[ii] = (StatusCodes)(UInt32)DecodeInt32(stream);
				
			}
			
			// Decode 'DiagnosticInfos' (DiagnosticInfo).
			Int32 noOfDiagnosticInfos = DecodeInt32(stream);
			CheckArrayLength(noOfDiagnosticInfos, stream);

			if (noOfDiagnosticInfos >= 0)
			{
				obj.DiagnosticInfos = new DiagnosticInfo[noOfDiagnosticInfos];
			}

			for (int jj = 0; jj < noOfDiagnosticInfos; jj++)
			{
				obj.DiagnosticInfos[jj] = DecodeDiagnosticInfo(stream);
				
			}
			
		return obj;}
		
		/// <summary>
		/// Three Booleans and two Bytes in a fixed order. PercentDataBad and PercentDataGood are
		/// each a single byte, so only values 0 to 255 can be carried.
		/// </summary>
		public static void EncodeAggregateConfiguration(AggregateConfiguration obj, Stream stream)
		{
			if (obj == null) obj = new AggregateConfiguration();

			// Encode 'UseSeverCapabilitiesDefaults' (Boolean).
			EncodeBoolean(obj.UseSeverCapabilitiesDefaults, stream);
			
			// Encode 'TreatUncertainAsBad' (Boolean).
			EncodeBoolean(obj.TreatUncertainAsBad, stream);
			
			// Encode 'PercentDataBad' (Byte).
			EncodeByte(obj.PercentDataBad, stream);
			
			// Encode 'PercentDataGood' (Byte).
			EncodeByte(obj.PercentDataGood, stream);
			
			// Encode 'SteppedSlopedExtrapolation' (Boolean).
			EncodeBoolean(obj.SteppedSlopedExtrapolation, stream);
			
		}

		/// <summary>
		/// Reads exactly five fields in the encoder's order, with nothing to mark their boundaries.
		/// </summary>
		public static AggregateConfiguration DecodeAggregateConfiguration(Stream stream)
		{
			AggregateConfiguration obj = new AggregateConfiguration();
			
			// Decode 'UseSeverCapabilitiesDefaults' (Boolean).
			obj.UseSeverCapabilitiesDefaults = DecodeBoolean(stream);
			
			// Decode 'TreatUncertainAsBad' (Boolean).
			obj.TreatUncertainAsBad = DecodeBoolean(stream);
			
			// Decode 'PercentDataBad' (Byte).
			obj.PercentDataBad = DecodeByte(stream);
			
			// Decode 'PercentDataGood' (Byte).
			obj.PercentDataGood = DecodeByte(stream);
			
			// Decode 'SteppedSlopedExtrapolation' (Boolean).
			obj.SteppedSlopedExtrapolation = DecodeBoolean(stream);
			
		return obj;}
		
		/// <summary>
		/// The nested AggregateConfiguration is written inline after ProcessingInterval. A null
		/// configuration becomes a default one through EncodeAggregateConfiguration.
		/// </summary>
		public static void EncodeAggregateFilter(AggregateFilter obj, Stream stream)
		{
			if (obj == null) obj = new AggregateFilter();

			// Encode 'StartTime' (DateTime).
			EncodeDateTime(obj.StartTime, stream);
			
			// Encode 'AggregateType' (NodeId).
			EncodeNodeId(obj.AggregateType, stream);
			
			// Encode 'ProcessingInterval' (Double).
			EncodeDouble(obj.ProcessingInterval, stream);
			
			// Encode 'AggregateConfiguration' (AggregateConfiguration).
			EncodeAggregateConfiguration(obj.AggregateConfiguration, stream);
			
		}

		/// <summary>
		/// Mirrors EncodeAggregateFilter, including the inline configuration.
		/// </summary>
		public static AggregateFilter DecodeAggregateFilter(Stream stream)
		{
			AggregateFilter obj = new AggregateFilter();
			
			// Decode 'StartTime' (DateTime).
			obj.StartTime = DecodeDateTime(stream);
			
			// Decode 'AggregateType' (NodeId).
			obj.AggregateType = DecodeNodeId(stream);
			
			// Decode 'ProcessingInterval' (Double).
			obj.ProcessingInterval = DecodeDouble(stream);
			
			// Decode 'AggregateConfiguration' (AggregateConfiguration).
			obj.AggregateConfiguration = DecodeAggregateConfiguration(stream);
			
		return obj;}
		
		/// <summary>
		/// The revised start time, revised interval and revised configuration are written in the
		/// same relative order as in AggregateFilter, but without an AggregateType.
		/// </summary>
		public static void EncodeAggregateFilterResult(AggregateFilterResult obj, Stream stream)
		{
			if (obj == null) obj = new AggregateFilterResult();

			// Encode 'RevisedStartTime' (DateTime).
			EncodeDateTime(obj.RevisedStartTime, stream);
			
			// Encode 'RevisedProcessingInterval' (Double).
			EncodeDouble(obj.RevisedProcessingInterval, stream);
			
			// Encode 'RevisedAggregateConfiguration' (AggregateConfiguration).
			EncodeAggregateConfiguration(obj.RevisedAggregateConfiguration, stream);
			
		}

		/// <summary>
		/// Mirrors EncodeAggregateFilterResult.
		/// </summary>
		public static AggregateFilterResult DecodeAggregateFilterResult(Stream stream)
		{
			AggregateFilterResult obj = new AggregateFilterResult();
			
			// Decode 'RevisedStartTime' (DateTime).
			obj.RevisedStartTime = DecodeDateTime(stream);
			
			// Decode 'RevisedProcessingInterval' (Double).
			obj.RevisedProcessingInterval = DecodeDouble(stream);
			
			// Decode 'RevisedAggregateConfiguration' (AggregateConfiguration).
			obj.RevisedAggregateConfiguration = DecodeAggregateConfiguration(stream);
			
		return obj;}
		
		/// <summary>
		/// Both strings come before the timestamp.
		/// </summary>
		public static void EncodeAnnotation(Annotation obj, Stream stream)
		{
			if (obj == null) obj = new Annotation();

			// Encode 'Message' (String).
			EncodeString(obj.Message, stream);
			
			// Encode 'UserName' (String).
			EncodeString(obj.UserName, stream);
			
			// Encode 'AnnotationTime' (DateTime).
			EncodeDateTime(obj.AnnotationTime, stream);
			
		}

		/// <summary>
		/// Mirrors EncodeAnnotation.
		/// </summary>
		public static Annotation DecodeAnnotation(Stream stream)
		{
			Annotation obj = new Annotation();
			
			// Decode 'Message' (String).
			obj.Message = DecodeString(stream);
			
			// Decode 'UserName' (String).
			obj.UserName = DecodeString(stream);
			
			// Decode 'AnnotationTime' (DateTime).
			obj.AnnotationTime = DecodeDateTime(stream);
			
		return obj;}
		
		/// <summary>
		/// ApplicationType is written as its Int32 value between ApplicationName and
		/// GatewayServerUri. DiscoveryUrls comes last, with a -1 prefix when null.
		/// </summary>
		public static void EncodeApplicationDescription(ApplicationDescription obj, Stream stream)
		{
			if (obj == null) obj = new ApplicationDescription();

			// Encode 'ApplicationUri' (String).
			EncodeString(obj.ApplicationUri, stream);
			
			// Encode 'ProductUri' (String).
			EncodeString(obj.ProductUri, stream);
			
			// Encode 'ApplicationName' (LocalizedText).
			EncodeLocalizedText(obj.ApplicationName, stream);
			
			// Encode 'ApplicationType' (Int32).
			EncodeInt32((Int32)obj.ApplicationType, stream);
			
			// Encode 'GatewayServerUri' (String).
			EncodeString(obj.GatewayServerUri, stream);
			
			// Encode 'DiscoveryProfileUri' (String).
			EncodeString(obj.DiscoveryProfileUri, stream);
			
			// Encode 'DiscoveryUrls' (String).
			if (obj.DiscoveryUrls == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.DiscoveryUrls.Length, stream);
			    
			    for (int ii = 0; ii < obj.DiscoveryUrls.Length; ii++)
				{
					// Encode 'DiscoveryUrls[ii]' (String).
					EncodeString(obj.DiscoveryUrls[ii], stream);
					
			}
			}
			
		}

		/// <summary>
		/// ApplicationType is cast back from Int32 without validation.
		/// </summary>
		public static ApplicationDescription DecodeApplicationDescription(Stream stream)
		{
			ApplicationDescription obj = new ApplicationDescription();
			
			// Decode 'ApplicationUri' (String).
			obj.ApplicationUri = DecodeString(stream);
			
			// Decode 'ProductUri' (String).
			obj.ProductUri = DecodeString(stream);
			
			// Decode 'ApplicationName' (LocalizedText).
			obj.ApplicationName = DecodeLocalizedText(stream);
			
			// Decode 'ApplicationType' (ApplicationType).
			obj.ApplicationType = (ApplicationType)DecodeInt32(stream);
			
			// Decode 'GatewayServerUri' (String).
			obj.GatewayServerUri = DecodeString(stream);
			
			// Decode 'DiscoveryProfileUri' (String).
			obj.DiscoveryProfileUri = DecodeString(stream);
			
			// Decode 'DiscoveryUrls' (String).
			Int32 noOfDiscoveryUrls = DecodeInt32(stream);
			CheckArrayLength(noOfDiscoveryUrls, stream);

			if (noOfDiscoveryUrls >= 0)
			{
				obj.DiscoveryUrls = new String[noOfDiscoveryUrls];
			}

			for (int ii = 0; ii < noOfDiscoveryUrls; ii++)
			{
				obj.DiscoveryUrls[ii] = DecodeString(stream);
				
			}
			
		return obj;}
		
		/// <summary>
		/// ValueRank is a plain Int32 and is written as is, so negative values are kept.
		/// ArrayDimensions follows as its own length-prefixed array.
		/// </summary>
		public static void EncodeArgument(Argument obj, Stream stream)
		{
			if (obj == null) obj = new Argument();

			// Encode 'Name' (String).
			EncodeString(obj.Name, stream);
			
			// Encode 'DataType' (NodeId).
			EncodeNodeId(obj.DataType, stream);
			
			// Encode 'ValueRank' (Int32).
			EncodeInt32(obj.ValueRank, stream);
			
			// Encode 'ArrayDimensions' (UInt32).
			if (obj.ArrayDimensions == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.ArrayDimensions.Length, stream);
			    
			    for (int ii = 0; ii < obj.ArrayDimensions.Length; ii++)
				{
					// Encode 'ArrayDimensions[ii]' (UInt32).
					EncodeUInt32(obj.ArrayDimensions[ii], stream);
					
			}
			}
			
			// Encode 'Description' (LocalizedText).
			EncodeLocalizedText(obj.Description, stream);
			
		}

		/// <summary>
		/// The ArrayDimensions count is checked before allocation like every other array, and
		/// Description is read only after all of its elements.
		/// </summary>
		public static Argument DecodeArgument(Stream stream)
		{
			Argument obj = new Argument();
			
			// Decode 'Name' (String).
			obj.Name = DecodeString(stream);
			
			// Decode 'DataType' (NodeId).
			obj.DataType = DecodeNodeId(stream);
			
			// Decode 'ValueRank' (Int32).
			obj.ValueRank = DecodeInt32(stream);
			
			// Decode 'ArrayDimensions' (UInt32).
			Int32 noOfArrayDimensions = DecodeInt32(stream);
			CheckArrayLength(noOfArrayDimensions, stream);

			if (noOfArrayDimensions >= 0)
			{
				obj.ArrayDimensions = new UInt32[noOfArrayDimensions];
			}

			for (int ii = 0; ii < noOfArrayDimensions; ii++)
			{
				obj.ArrayDimensions[ii] = DecodeUInt32(stream);
				
			}
			
			// Decode 'Description' (LocalizedText).
			obj.Description = DecodeLocalizedText(stream);
			
		return obj;}

		/// <summary>
		/// Field is an array of Variants, followed by Name, BaseType and SymbolicName.
		/// </summary>
		public static void EncodeDataTypeDefinition(DataTypeDefinition obj, Stream stream)
		{
			if (obj == null) obj = new DataTypeDefinition();

			// Encode 'Field' (Variant).
			if (obj.Field == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Field.Length, stream);

			    for (int ii = 0; ii < obj.Field.Length; ii++)
				{
					EncodeVariant(obj.Field[ii], stream);
				}
			}

			// Encode 'Name' (QualifiedName).
			EncodeQualifiedName(obj.Name, stream);

			// Encode 'BaseType' (QualifiedName).
			EncodeQualifiedName(obj.BaseType, stream);

			// Encode 'SymbolicName' (String).
			EncodeString(obj.SymbolicName, stream);
		}

		public static DataTypeDefinition DecodeDataTypeDefinition(Stream stream)
		{
			DataTypeDefinition obj = new DataTypeDefinition();

			// Decode 'Field' (Variant).
			Int32 noOfField = DecodeInt32(stream);
			CheckArrayLength(noOfField, stream);

			if (noOfField >= 0)
			{
				obj.Field = new Variant[noOfField];
			}

			for (int ii = 0; ii < noOfField; ii++)
			{
				obj.Field[ii] = DecodeVariant(stream);
			}

			// Decode 'Name' (QualifiedName).
			obj.Name = DecodeQualifiedName(stream);

			// Decode 'BaseType' (QualifiedName).
			obj.BaseType = DecodeQualifiedName(stream);

			// Decode 'SymbolicName' (String).
			obj.SymbolicName = DecodeString(stream);

		return obj;}
		
		/// <summary>
		/// Value is written as an Int64, ahead of two LocalizedTexts.
		/// </summary>
		public static void EncodeEnumValueInfo(EnumValueInfo obj, Stream stream)
		{
			if (obj == null) obj = new EnumValueInfo();

			// Encode 'Value' (Int64).
			EncodeInt64(obj.Value, stream);
			
			// Encode 'DisplayName' (LocalizedText).
			EncodeLocalizedText(obj.DisplayName, stream);
			
			// Encode 'Description' (LocalizedText).
			EncodeLocalizedText(obj.Description, stream);
			
		}

		public static EnumValueInfo DecodeEnumValueInfo(Stream stream)
		{
			EnumValueInfo obj = new EnumValueInfo();
			
			// Decode 'Value' (Int64).
			obj.Value = DecodeInt64(stream);
			
			// Decode 'DisplayName' (LocalizedText).
			obj.DisplayName = DecodeLocalizedText(stream);
			
			// Decode 'Description' (LocalizedText).
			obj.Description = DecodeLocalizedText(stream);
			
		return obj;}
		
		/// <summary>
		/// Offset is an Int16, followed by one Boolean.
		/// </summary>
		public static void EncodeTimeZoneDataType(TimeZoneDataType obj, Stream stream)
		{
			if (obj == null) obj = new TimeZoneDataType();

			// Encode 'Offset' (Int16).
			EncodeInt16(obj.Offset, stream);
			
			// Encode 'DaylightSavingInOffset' (Boolean).
			EncodeBoolean(obj.DaylightSavingInOffset, stream);
			
		}

		public static TimeZoneDataType DecodeTimeZoneDataType(Stream stream)
		{
			TimeZoneDataType obj = new TimeZoneDataType();
			
			// Decode 'Offset' (Int16).
			obj.Offset = DecodeInt16(stream);
			
			// Decode 'DaylightSavingInOffset' (Boolean).
			obj.DaylightSavingInOffset = DecodeBoolean(stream);
			
		return obj;}
		
		/// <summary>
		/// Writes 26 arrays in a fixed order, each with its own length prefix or -1 when null. A
		/// decoder must read them in this order, and any missing or reordered array misaligns all
		/// that follow.
		/// </summary>
		public static void EncodeArrayTestType(ArrayTestType obj, Stream stream)
		{
			// A null record becomes a default ArrayTestType, so each of the 26 arrays is written
			// as -1 or as its default contents.
			if (obj == null) obj = new ArrayTestType();

			// Encode 'Booleans' (Boolean).
			if (obj.Booleans == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Booleans.Length, stream);
			    
			    for (int ii = 0; ii < obj.Booleans.Length; ii++)
				{
					// Encode 'Booleans[ii]' (Boolean).
					EncodeBoolean(obj.Booleans[ii], stream);
					
			}
			}
			
			// Encode 'SBytes' (SByte).
			if (obj.SBytes == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.SBytes.Length, stream);
			    
			    for (int jj = 0; jj < obj.SBytes.Length; jj++)
				{
					// Encode 'SBytes[jj]' (SByte).
					EncodeSByte(obj.SBytes[jj], stream);
					
			}
			}
			
			// Encode 'Int16s' (Int16).
			if (obj.Int16s == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Int16s.Length, stream);
			    
			    for (int kk = 0; kk < obj.Int16s.Length; kk++)
				{
					// Encode 'Int16s[kk]' (Int16).
					EncodeInt16(obj.Int16s[kk], stream);
					
			}
			}
			
			// Encode 'UInt16s' (UInt16).
			if (obj.UInt16s == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.UInt16s.Length, stream);
			    
			    for (int ll = 0; ll < obj.UInt16s.Length; ll++)
				{
					// Encode 'UInt16s[ll]' (UInt16).
					EncodeUInt16(obj.UInt16s[ll], stream);
					
			}
			}
			
			// Encode 'Int32s' (Int32).
			if (obj.Int32s == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Int32s.Length, stream);
			    
			    for (int mm = 0; mm < obj.Int32s.Length; mm++)
				{
					// Encode 'Int32s[mm]' (Int32).
					EncodeInt32(obj.Int32s[mm], stream);
					
			}
			}
			
			// Encode 'UInt32s' (UInt32).
			if (obj.UInt32s == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.UInt32s.Length, stream);
			    
			    for (int nn = 0; nn < obj.UInt32s.Length; nn++)
				{
					// Encode 'UInt32s[nn]' (UInt32).
					EncodeUInt32(obj.UInt32s[nn], stream);
					
			}
			}
			
			// Encode 'Int64s' (Int64).
			if (obj.Int64s == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Int64s.Length, stream);
			    
			    for (int oo = 0; oo < obj.Int64s.Length; oo++)
				{
					// Encode 'Int64s[oo]' (Int64).
					EncodeInt64(obj.Int64s[oo], stream);
					
			}
			}
			
			// Encode 'UInt64s' (UInt64).
			if (obj.UInt64s == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.UInt64s.Length, stream);
			    
			    for (int pp = 0; pp < obj.UInt64s.Length; pp++)
				{
					// Encode 'UInt64s[pp]' (UInt64).
					EncodeUInt64(obj.UInt64s[pp], stream);
					
			}
			}
			
			// Encode 'Floats' (Single).
			if (obj.Floats == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Floats.Length, stream);
			    
			    for (int qq = 0; qq < obj.Floats.Length; qq++)
				{
					// Encode 'Floats[qq]' (Single).
					EncodeSingle(obj.Floats[qq], stream);
					
			}
			}
			
			// Encode 'Doubles' (Double).
			if (obj.Doubles == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Doubles.Length, stream);
			    
			    for (int rr = 0; rr < obj.Doubles.Length; rr++)
				{
					// Encode 'Doubles[rr]' (Double).
					EncodeDouble(obj.Doubles[rr], stream);
					
			}
			}
			
			// Encode 'Strings' (String).
			if (obj.Strings == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Strings.Length, stream);
			    
			    for (int ss = 0; ss < obj.Strings.Length; ss++)
				{
					// Encode 'Strings[ss]' (String).
					EncodeString(obj.Strings[ss], stream);
					
			}
			}
			
			// Encode 'DateTimes' (DateTime).
			if (obj.DateTimes == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.DateTimes.Length, stream);
			    
			    for (int tt = 0; tt < obj.DateTimes.Length; tt++)
				{
					// Encode 'DateTimes[tt]' (DateTime).
					EncodeDateTime(obj.DateTimes[tt], stream);
					
			}
			}
			
			// Encode 'Guids' (Guid).
			if (obj.Guids == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Guids.Length, stream);
			    
			    for (int uu = 0; uu < obj.Guids.Length; uu++)
				{
					// Encode 'Guids[uu]' (Guid).
					EncodeGuid(obj.Guids[uu], stream);
					
			}
			}
			
			// Encode 'ByteStrings' (ByteString).
			if (obj.ByteStrings == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.ByteStrings.Length, stream);
			    
			    for (int vv = 0; vv < obj.ByteStrings.Length; vv++)
				{
					// Encode 'ByteStrings[vv]' (ByteString).
					EncodeByteString(obj.ByteStrings[vv], stream);
					
			}
			}
			
			// Encode 'XmlElements' (XmlElement).
			if (obj.XmlElements == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.XmlElements.Length, stream);
			    
			    for (int ww = 0; ww < obj.XmlElements.Length; ww++)
				{
					// Encode 'XmlElements[ww]' (XmlElement).
					EncodeXmlElement(obj.XmlElements[ww], stream);
					
			}
			}
			
			// Encode 'NodeIds' (NodeId).
			if (obj.NodeIds == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.NodeIds.Length, stream);
			    
			    for (int xx = 0; xx < obj.NodeIds.Length; xx++)
				{
					// Encode 'NodeIds[xx]' (NodeId).
					EncodeNodeId(obj.NodeIds[xx], stream);
					
			}
			}
			
			// Encode 'ExpandedNodeIds' (ExpandedNodeId).
			if (obj.ExpandedNodeIds == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.ExpandedNodeIds.Length, stream);
			    
			    for (int yy = 0; yy < obj.ExpandedNodeIds.Length; yy++)
				{
					// Encode 'ExpandedNodeIds[yy]' (ExpandedNodeId).
					EncodeExpandedNodeId(obj.ExpandedNodeIds[yy], stream);
					
			}
			}
			
			// Encode 'StatusCodes' (StatusCode).
			if (obj.StatusCodes == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.StatusCodes.Length, stream);
			    
			    for (int zz = 0; zz < obj.StatusCodes.Length; zz++)
				{
					// Encode 'StatusCodes[zz]' (StatusCode).
					EncodeInt32((Int32)(UInt32)obj.StatusCodes[zz], stream);
					
			}
			}
			
			// Encode 'DiagnosticInfos' (DiagnosticInfo).
			if (obj.DiagnosticInfos == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.DiagnosticInfos.Length, stream);
			    
			    for (int aaa = 0; aaa < obj.DiagnosticInfos.Length; aaa++)
				{
					// Encode 'DiagnosticInfos[aaa]' (DiagnosticInfo).
					EncodeDiagnosticInfo(obj.DiagnosticInfos[aaa], stream);
					
			}
			}
			
			// Encode 'QualifiedNames' (QualifiedName).
			if (obj.QualifiedNames == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.QualifiedNames.Length, stream);
			    
			    for (int aab = 0; aab < obj.QualifiedNames.Length; aab++)
				{
					// Encode 'QualifiedNames[aab]' (QualifiedName).
					EncodeQualifiedName(obj.QualifiedNames[aab], stream);
					
			}
			}
			
			// Encode 'LocalizedTexts' (LocalizedText).
			if (obj.LocalizedTexts == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.LocalizedTexts.Length, stream);
			    
			    for (int aac = 0; aac < obj.LocalizedTexts.Length; aac++)
				{
					// Encode 'LocalizedTexts[aac]' (LocalizedText).
					EncodeLocalizedText(obj.LocalizedTexts[aac], stream);
					
			}
			}
			
			// Encode 'ExtensionObjects' (ExtensionObject).
			if (obj.ExtensionObjects == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.ExtensionObjects.Length, stream);
			    
			    for (int aad = 0; aad < obj.ExtensionObjects.Length; aad++)
				{
					// Encode 'ExtensionObjects[aad]' (ExtensionObject).
					EncodeExtensionObject(obj.ExtensionObjects[aad], stream);
					
			}
			}
			
			// Encode 'DataValues' (DataValue).
			if (obj.DataValues == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.DataValues.Length, stream);
			    
			    for (int aae = 0; aae < obj.DataValues.Length; aae++)
				{
					// Encode 'DataValues[aae]' (DataValue).
					EncodeDataValue(obj.DataValues[aae], stream);
					
			}
			}
			
			// Encode 'Variants' (Variant).
			if (obj.Variants == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.Variants.Length, stream);
			    
			    for (int aaf = 0; aaf < obj.Variants.Length; aaf++)
				{
					// Encode 'Variants[aaf]' (Variant).
					EncodeVariant(obj.Variants[aaf], stream);
					
			}
			}
			
			// Encode 'EnumeratedValues' (Int32).
			if (obj.EnumeratedValues == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
			    EncodeInt32(obj.EnumeratedValues.Length, stream);
			    
			    for (int aag = 0; aag < obj.EnumeratedValues.Length; aag++)
				{
					// Encode 'EnumeratedValues[aag]' (EnumeratedValue).
					EncodeInt32((Int32)obj.EnumeratedValues[aag], stream);
					
			}
			}
			
		}
	}
}

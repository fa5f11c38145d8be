/*
 * Converts a set of message and node types to and from a binary stream, with encode and decode
 * methods that write or read each field in a fixed order the matching method must mirror exactly.
 * Encoders replace a null object with a new default instance, and write each array as an Int32
 * count followed by its elements, where -1 stands for a null array and 0 for an empty one.
 * Decoders read that count, call EnsureLengthFitsStream before allocating, and then read that many
 * elements through the element type's own decode method. Nested types are handled by calling the
 * nested type's encode or decode method, so EventNotification descends through EventFieldList into
 * Variant. No state is kept between calls; the only shared state is the stream position, which
 * every call advances.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Opc.Types;

namespace Opc.Serializing
{
	public partial class Serialize
	{
		#region DataTypeNode

		/// <summary>
		/// Encodes the DataTypeNode into the stream.
		/// </summary>
		public static void EncodeDataTypeNode(DataTypeNode obj, Stream stream)
		{
			// A null object is not rejected: a fresh default instance is encoded in its place, so
			// the stream still gets every field, and decoding that record yields a default-valued
			// object rather than null.
			if (obj == null) obj = new DataTypeNode();

			EncodeNodeId(obj.NodeId, stream);
			// NodeClass goes out as its underlying Int32, and DecodeDataTypeNode casts the same
			// value back, so changing the enum's numeric values changes the wire form.
			EncodeInt32((int)obj.NodeClass, stream);
			EncodeQualifiedName(obj.BrowseName, stream);
			EncodeLocalizedText(obj.DisplayName, stream);
			EncodeLocalizedText(obj.Description, stream);
			EncodeUInt32(obj.WriteMask, stream);
			EncodeUInt32(obj.UserWriteMask, stream);
			// References is not the last field, so its null case uses if/else instead of returning
			// early; returning here would leave IsAbstract out of the stream and shift the
			// decoder's reads.
			if(obj.References == null) 
			{
				// -1 marks a null list, distinct from a count of 0 for an empty one; the decoder
				// uses this to leave References unallocated.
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
			// IsAbstract comes after all the reference records, which is where DecodeDataTypeNode
			// expects it.
			EncodeBoolean(obj.IsAbstract, stream);
		}

		/// <summary>
		/// Decodes the DataTypeNode from the stream.
		/// </summary>
		public static DataTypeNode DecodeDataTypeNode(Stream stream)
		{
			#pragma warning disable 168
			// Fields are assigned strictly in the order EncodeDataTypeNode wrote them; reordering
			// either side would misread every field that follows.
			DataTypeNode value = new DataTypeNode();
			value.NodeId = DecodeNodeId(stream);
			value.NodeClass = (NodeClass)DecodeInt32(stream);
			value.BrowseName = DecodeQualifiedName(stream);
			value.DisplayName = DecodeLocalizedText(stream);
			value.Description = DecodeLocalizedText(stream);
			value.WriteMask = DecodeUInt32(stream);
			value.UserWriteMask = DecodeUInt32(stream);
			// Example: a count of 2 creates a list with capacity 2 and reads two ReferenceNode
			// records, while -1 skips both the allocation and the loop, leaving References as the
			// constructor set it.
			Int32 nReferences = DecodeInt32(stream);
			if (nReferences > -1)
			{
				// The length check comes before the allocation, so on a seekable stream a count
				// larger than the bytes left throws EndOfStreamException instead of reserving a
				// huge list.
				EnsureLengthFitsStream(nReferences, stream);
				value.References = new List<ReferenceNode>(nReferences);
			}

			// The loop is outside the if, but for a count of -1 or lower it runs zero times, so it
			// only touches References when the list was created just above.
			for (int ii = 0; ii < nReferences; ii++)
			{
				value.References.Add(DecodeReferenceNode(stream));
			}

			// Read last because the encoder writes the boolean after the whole references list.
			value.IsAbstract = DecodeBoolean(stream);
			return value;
		}
		#endregion

		#region DeleteAtTimeDetails

		/// <summary>
		/// Encodes the DeleteAtTimeDetails into the stream.
		/// </summary>
		public static void EncodeDeleteAtTimeDetails(DeleteAtTimeDetails obj, Stream stream)
		{
			// Same null handling as the other encoders: a default DeleteAtTimeDetails is written
			// so the record is complete.
			if (obj == null) obj = new DeleteAtTimeDetails();

			EncodeNodeId(obj.NodeId, stream);
			// ReqTimes is the final field, so writing -1 and returning leaves nothing else
			// unwritten.
			if(obj.ReqTimes == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			// Example: three request times produce a count of 3 followed by three EncodeDateTime
			// records in index order.
			EncodeInt32(obj.ReqTimes.Length, stream);
			for (int ii = 0; ii < obj.ReqTimes.Length; ii++)
			{
				EncodeDateTime(obj.ReqTimes[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the DeleteAtTimeDetails from the stream.
		/// </summary>
		public static DeleteAtTimeDetails DecodeDeleteAtTimeDetails(Stream stream)
		{
			#pragma warning disable 168
			DeleteAtTimeDetails value = new DeleteAtTimeDetails();
			value.NodeId = DecodeNodeId(stream);
			// The count decides the shape: -1 leaves ReqTimes unallocated, 0 gives an empty array,
			// and n reads n DateTime values.
			Int32 nReqTimes = DecodeInt32(stream);
			if (nReqTimes > -1)
			{
				// Rejects, on a seekable stream, a count larger than the bytes remaining before
				// the DateTime array is created.
				EnsureLengthFitsStream(nReqTimes, stream);
				value.ReqTimes = new System.DateTime[nReqTimes];
			}

			for (int ii = 0; ii < nReqTimes; ii++)
			{
				value.ReqTimes[ii] = DecodeDateTime(stream);
			}

			return value;
		}
		#endregion

		#region DeleteEventDetails

		/// <summary>
		/// Encodes the DeleteEventDetails into the stream.
		/// </summary>
		public static void EncodeDeleteEventDetails(DeleteEventDetails obj, Stream stream)
		{
			// A null object is encoded as a default DeleteEventDetails, so the decoder always
			// finds a NodeId and a count.
			if (obj == null) obj = new DeleteEventDetails();

			// NodeId comes first, ahead of the counted list, matching the read order in
			// DecodeDeleteEventDetails.
			EncodeNodeId(obj.NodeId, stream);
			// The event ids are a counted list of byte strings, as the decoder below reads them.
			if(obj.EventIds == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.EventIds.Length, stream);
			for (int ii = 0; ii < obj.EventIds.Length; ii++)
			{
				EncodeByteString(obj.EventIds[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the DeleteEventDetails from the stream.
		/// </summary>
		public static DeleteEventDetails DecodeDeleteEventDetails(Stream stream)
		{
			#pragma warning disable 168
			DeleteEventDetails value = new DeleteEventDetails();
			value.NodeId = DecodeNodeId(stream);
			// -1 leaves EventIds unallocated; any non-negative count is checked against the
			// remaining bytes and then read element by element.
			Int32 nEventIds = DecodeInt32(stream);
			if (nEventIds > -1)
			{
				EnsureLengthFitsStream(nEventIds, stream);
				// The array is sized exactly to the count, so the loop below fills every slot in
				// index order.
				value.EventIds = new ByteString[nEventIds];
			}
			for (int ii = 0; ii < nEventIds; ii++)
			{
				value.EventIds[ii] = DecodeByteString(stream);
			}
			return value;
		}
		#endregion

		#region DeleteMonitoredItemsRequest

		/// <summary>
		/// Encodes the DeleteMonitoredItemsRequest into the stream.
		/// </summary>
		public static void EncodeDeleteMonitoredItemsRequest(DeleteMonitoredItemsRequest obj, Stream stream)
		{
			// Null input becomes a default request, so a header, an id and a count are still
			// written.
			if (obj == null) obj = new DeleteMonitoredItemsRequest();

			// Header, then SubscriptionId, then the monitored item ids;
			// DecodeDeleteMonitoredItemsRequest reads them back in that same order.
			EncodeRequestHeader(obj.RequestHeader, stream);
			EncodeUInt32(obj.SubscriptionId, stream);
			if(obj.MonitoredItemIds == null) 
			{
				EncodeInt32(-1, stream);
				// The id list is the last field, so returning after the -1 marker completes the
				// record.
				return;
			}
			EncodeInt32(obj.MonitoredItemIds.Length, stream);
			for (int ii = 0; ii < obj.MonitoredItemIds.Length; ii++)
			{
				EncodeUInt32(obj.MonitoredItemIds[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the DeleteMonitoredItemsRequest from the stream.
		/// </summary>
		public static DeleteMonitoredItemsRequest DecodeDeleteMonitoredItemsRequest(Stream stream)
		{
			#pragma warning disable 168
			DeleteMonitoredItemsRequest value = new DeleteMonitoredItemsRequest();
			value.RequestHeader = DecodeRequestHeader(stream);
			value.SubscriptionId = DecodeUInt32(stream);
			// As in the other decoders, the count comes first and -1 leaves MonitoredItemIds
			// unallocated.
			Int32 nMonitoredItemIds = DecodeInt32(stream);
			if (nMonitoredItemIds > -1)
			{
				// Checked before the uint array is created, so an oversized count from a seekable
				// stream fails early.
				EnsureLengthFitsStream(nMonitoredItemIds, stream);
				value.MonitoredItemIds = new uint[nMonitoredItemIds];
			}

			for (int ii = 0; ii < nMonitoredItemIds; ii++)
			{
				value.MonitoredItemIds[ii] = DecodeUInt32(stream);
			}

			return value;
		}
		#endregion

		#region DeleteMonitoredItemsResponse

		/// <summary>
		/// Encodes the DeleteMonitoredItemsResponse into the stream.
		/// </summary>
		public static void EncodeDeleteMonitoredItemsResponse(DeleteMonitoredItemsResponse obj, Stream stream)
		{
			// A null response is written as a default one, so its header and both counts always
			// reach the stream.
			if (obj == null) obj = new DeleteMonitoredItemsResponse();

			EncodeResponseHeader(obj.ResponseHeader, stream);
			// Results is followed by DiagnosticInfos, so its null case uses if/else rather than an
			// early return.
			if(obj.Results == null) 
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.Results.Length, stream);
				for (int ii = 0; ii < obj.Results.Length; ii++)
				{
					// Each status code is cast to int and written as an Int32; the decoder casts
					// it back, so each code travels as a 32-bit signed value.
					EncodeInt32((int)obj.Results[ii], stream);
				}
			}
			// DiagnosticInfos ends the record, so its null case may return right after writing -1.
			if(obj.DiagnosticInfos == null) 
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
		/// Decodes the DeleteMonitoredItemsResponse from the stream.
		/// </summary>
		public static DeleteMonitoredItemsResponse DecodeDeleteMonitoredItemsResponse(Stream stream)
		{
			#pragma warning disable 168
			DeleteMonitoredItemsResponse value = new DeleteMonitoredItemsResponse();
			value.ResponseHeader = DecodeResponseHeader(stream);
			// Two counted lists are read one after the other, each with its own -1 handling; e.g.
			// a Results count of 0 gives an empty array while a DiagnosticInfos count of -1 leaves
			// that field unallocated.
			Int32 nResults = DecodeInt32(stream);
			if (nResults > -1)
			{
				EnsureLengthFitsStream(nResults, stream);
				value.Results = new StatusCodes[nResults];
			}

			for (int ii = 0; ii < nResults; ii++)
			{
				// Mirrors the encoder's int cast, turning each Int32 back into a StatusCodes
				// value.
				value.Results[ii] = (StatusCodes)DecodeInt32(stream);
			}

			// This count can only be read once every Results element has been consumed, since it
			// follows them in the stream.
			Int32 nDiagnosticInfos = DecodeInt32(stream);
			if (nDiagnosticInfos > -1)
			{
				EnsureLengthFitsStream(nDiagnosticInfos, stream);
				value.DiagnosticInfos = new DiagnosticInfo[nDiagnosticInfos];
			}

			for (int ii = 0; ii < nDiagnosticInfos; ii++)
			{
				value.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream);
			}

			return value;
		}
		#endregion

		#region DeleteNodesItem

		/// <summary>
		/// Encodes the DeleteNodesItem into the stream.
		/// </summary>
		public static void EncodeDeleteNodesItem(DeleteNodesItem obj, Stream stream)
		{
			// A null item becomes a default DeleteNodesItem, so both fields are always written.
			if (obj == null) obj = new DeleteNodesItem();

			EncodeNodeId(obj.NodeId, stream);
			// The item is just a NodeId and a flag; DecodeDeleteNodesItem reads them in that
			// order.
			EncodeBoolean(obj.DeleteTargetReferences, stream);
		}

		/// <summary>
		/// Decodes the DeleteNodesItem from the stream.
		/// </summary>
		public static DeleteNodesItem DecodeDeleteNodesItem(Stream stream)
		{
			#pragma warning disable 168
			DeleteNodesItem value = new DeleteNodesItem();
			value.NodeId = DecodeNodeId(stream);
			value.DeleteTargetReferences = DecodeBoolean(stream);
			return value;
		}
		#endregion

		#region DeleteNodesRequest

		/// <summary>
		/// Encodes the DeleteNodesRequest into the stream.
		/// </summary>
		public static void EncodeDeleteNodesRequest(DeleteNodesRequest obj, Stream stream)
		{
			if (obj == null) obj = new DeleteNodesRequest();

			// Header first, then the counted list of items.
			EncodeRequestHeader(obj.RequestHeader, stream);
			if(obj.NodesToDelete == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.NodesToDelete.Length, stream);
			for (int ii = 0; ii < obj.NodesToDelete.Length; ii++)
			{
				// EncodeDeleteNodesItem swaps a null element for a default item, so a null entry
				// in NodesToDelete decodes as a default item rather than null.
				EncodeDeleteNodesItem(obj.NodesToDelete[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the DeleteNodesRequest from the stream.
		/// </summary>
		public static DeleteNodesRequest DecodeDeleteNodesRequest(Stream stream)
		{
			#pragma warning disable 168
			DeleteNodesRequest value = new DeleteNodesRequest();
			value.RequestHeader = DecodeRequestHeader(stream);
			// -1 leaves NodesToDelete unallocated; otherwise each slot is filled by
			// DecodeDeleteNodesItem in turn.
			Int32 nNodesToDelete = DecodeInt32(stream);
			if (nNodesToDelete > -1)
			{
				EnsureLengthFitsStream(nNodesToDelete, stream);
				value.NodesToDelete = new DeleteNodesItem[nNodesToDelete];
			}

			for (int ii = 0; ii < nNodesToDelete; ii++)
			{
				value.NodesToDelete[ii] = DecodeDeleteNodesItem(stream);
			}

			return value;
		}
		#endregion

		#region DeleteNodesResponse

		/// <summary>
		/// Encodes the DeleteNodesResponse into the stream.
		/// </summary>
		public static void EncodeDeleteNodesResponse(DeleteNodesResponse obj, Stream stream)
		{
			if (obj == null) obj = new DeleteNodesResponse();

			EncodeResponseHeader(obj.ResponseHeader, stream);
			// Results is not the last field, so both branches fall through to the DiagnosticInfos
			// list.
			if(obj.Results == null) 
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.Results.Length, stream);
				for (int ii = 0; ii < obj.Results.Length; ii++)
				{
					// Status codes are written as Int32 values, matching the cast in
					// DecodeDeleteNodesResponse.
					EncodeInt32((int)obj.Results[ii], stream);
				}
			}
			if(obj.DiagnosticInfos == null) 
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
		/// Decodes the DeleteNodesResponse from the stream.
		/// </summary>
		public static DeleteNodesResponse DecodeDeleteNodesResponse(Stream stream)
		{
			#pragma warning disable 168
			DeleteNodesResponse value = new DeleteNodesResponse();
			value.ResponseHeader = DecodeResponseHeader(stream);
			// Results and then DiagnosticInfos are read in the order the encoder wrote them, each
			// guarded by its own length check.
			Int32 nResults = DecodeInt32(stream);
			if (nResults > -1)
			{
				EnsureLengthFitsStream(nResults, stream);
				value.Results = new StatusCodes[nResults];
			}

			for (int ii = 0; ii < nResults; ii++)
			{
				value.Results[ii] = (StatusCodes)DecodeInt32(stream);
			}

			Int32 nDiagnosticInfos = DecodeInt32(stream);
			if (nDiagnosticInfos > -1)
			{
				EnsureLengthFitsStream(nDiagnosticInfos, stream);
				value.DiagnosticInfos = new DiagnosticInfo[nDiagnosticInfos];
			}

			for (int ii = 0; ii < nDiagnosticInfos; ii++)
			{
				value.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream);
			}

			return value;
		}
		#endregion

		#region DeleteRawModifiedDetails

		/// <summary>
		/// Encodes the DeleteRawModifiedDetails into the stream.
		/// </summary>
		public static void EncodeDeleteRawModifiedDetails(DeleteRawModifiedDetails obj, Stream stream)
		{
			// Null input is encoded as a default DeleteRawModifiedDetails.
			if (obj == null) obj = new DeleteRawModifiedDetails();

			EncodeNodeId(obj.NodeId, stream);
			// Fixed layout with no arrays: NodeId, the flag, then StartTime before EndTime, which
			// the decoder reads in the same order.
			EncodeBoolean(obj.IsDeleteModified, stream);
			EncodeDateTime(obj.StartTime, stream);
			EncodeDateTime(obj.EndTime, stream);
		}

		/// <summary>
		/// Decodes the DeleteRawModifiedDetails from the stream.
		/// </summary>
		public static DeleteRawModifiedDetails DecodeDeleteRawModifiedDetails(Stream stream)
		{
			#pragma warning disable 168
			DeleteRawModifiedDetails value = new DeleteRawModifiedDetails();
			// No count is read here, so no length check is needed; each field is read once in wire
			// order.
			value.NodeId = DecodeNodeId(stream);
			value.IsDeleteModified = DecodeBoolean(stream);
			value.StartTime = DecodeDateTime(stream);
			value.EndTime = DecodeDateTime(stream);
			return value;
		}
		#endregion

		#region DeleteReferencesItem

		/// <summary>
		/// Encodes the DeleteReferencesItem into the stream.
		/// </summary>
		public static void EncodeDeleteReferencesItem(DeleteReferencesItem obj, Stream stream)
		{
			if (obj == null) obj = new DeleteReferencesItem();

			// SourceNodeId and ReferenceTypeId are both written as NodeId, so swapping their order
			// would go unnoticed at the type level but swap their meaning on decode.
			EncodeNodeId(obj.SourceNodeId, stream);
			EncodeNodeId(obj.ReferenceTypeId, stream);
			EncodeBoolean(obj.IsForward, stream);
			// TargetNodeId uses the ExpandedNodeId encoding, unlike the two NodeId fields before
			// it, so the decoder must call DecodeExpandedNodeId at this same position.
			EncodeExpandedNodeId(obj.TargetNodeId, stream);
			EncodeBoolean(obj.DeleteBidirectional, stream);
		}

		/// <summary>
		/// Decodes the DeleteReferencesItem from the stream.
		/// </summary>
		public static DeleteReferencesItem DecodeDeleteReferencesItem(Stream stream)
		{
			#pragma warning disable 168
			DeleteReferencesItem value = new DeleteReferencesItem();
			value.SourceNodeId = DecodeNodeId(stream);
			value.ReferenceTypeId = DecodeNodeId(stream);
			value.IsForward = DecodeBoolean(stream);
			// Matches the ExpandedNodeId written fourth by EncodeDeleteReferencesItem.
			value.TargetNodeId = DecodeExpandedNodeId(stream);
			value.DeleteBidirectional = DecodeBoolean(stream);
			return value;
		}
		#endregion

		#region DeleteReferencesRequest

		/// <summary>
		/// Encodes the DeleteReferencesRequest into the stream.
		/// </summary>
		public static void EncodeDeleteReferencesRequest(DeleteReferencesRequest obj, Stream stream)
		{
			if (obj == null) obj = new DeleteReferencesRequest();

			// Header first, then the counted list of reference items.
			EncodeRequestHeader(obj.RequestHeader, stream);
			if(obj.ReferencesToDelete == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.ReferencesToDelete.Length, stream);
			for (int ii = 0; ii < obj.ReferencesToDelete.Length; ii++)
			{
				// EncodeDeleteReferencesItem replaces a null element with a default item, so null
				// entries come back as default items after decoding.
				EncodeDeleteReferencesItem(obj.ReferencesToDelete[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the DeleteReferencesRequest from the stream.
		/// </summary>
		public static DeleteReferencesRequest DecodeDeleteReferencesRequest(Stream stream)
		{
			#pragma warning disable 168
			DeleteReferencesRequest value = new DeleteReferencesRequest();
			value.RequestHeader = DecodeRequestHeader(stream);
			// -1 leaves ReferencesToDelete unallocated; other counts are checked and then read one
			// item at a time.
			Int32 nReferencesToDelete = DecodeInt32(stream);
			if (nReferencesToDelete > -1)
			{
				EnsureLengthFitsStream(nReferencesToDelete, stream);
				value.ReferencesToDelete = new DeleteReferencesItem[nReferencesToDelete];
			}

			for (int ii = 0; ii < nReferencesToDelete; ii++)
			{
				value.ReferencesToDelete[ii] = DecodeDeleteReferencesItem(stream);
			}

			return value;
		}
		#endregion

		#region DeleteReferencesResponse

		/// <summary>
		/// Encodes the DeleteReferencesResponse into the stream.
		/// </summary>
		public static void EncodeDeleteReferencesResponse(DeleteReferencesResponse obj, Stream stream)
		{
			if (obj == null) obj = new DeleteReferencesResponse();

			EncodeResponseHeader(obj.ResponseHeader, stream);
			// Results precedes DiagnosticInfos, hence if/else instead of an early return.
			if(obj.Results == null) 
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.Results.Length, stream);
				for (int ii = 0; ii < obj.Results.Length; ii++)
				{
					EncodeInt32((int)obj.Results[ii], stream);
				}
			}
			if(obj.DiagnosticInfos == null) 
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
		/// Decodes the DeleteReferencesResponse from the stream.
		/// </summary>
		public static DeleteReferencesResponse DecodeDeleteReferencesResponse(Stream stream)
		{
			#pragma warning disable 168
			DeleteReferencesResponse value = new DeleteReferencesResponse();
			value.ResponseHeader = DecodeResponseHeader(stream);
			// Same two-list read as the other responses: status codes as Int32, then
			// DiagnosticInfo records.
			Int32 nResults = DecodeInt32(stream);
			if (nResults > -1)
			{
				EnsureLengthFitsStream(nResults, stream);
				value.Results = new StatusCodes[nResults];
			}

			for (int ii = 0; ii < nResults; ii++)
			{
				value.Results[ii] = (StatusCodes)DecodeInt32(stream);
			}

			Int32 nDiagnosticInfos = DecodeInt32(stream);
			if (nDiagnosticInfos > -1)
			{
				EnsureLengthFitsStream(nDiagnosticInfos, stream);
				value.DiagnosticInfos = new DiagnosticInfo[nDiagnosticInfos];
			}

			for (int ii = 0; ii < nDiagnosticInfos; ii++)
			{
				value.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream);
			}

			return value;
		}
		#endregion

		#region DeleteSubscriptionsRequest

		/// <summary>
		/// Encodes the DeleteSubscriptionsRequest into the stream.
		/// </summary>
		public static void EncodeDeleteSubscriptionsRequest(DeleteSubscriptionsRequest obj, Stream stream)
		{
			if (obj == null) obj = new DeleteSubscriptionsRequest();

			// Header, then the subscription id list as the final field.
			EncodeRequestHeader(obj.RequestHeader, stream);
			if(obj.SubscriptionIds == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			// Example: ids {5, 9} produce a count of 2 followed by two UInt32 values.
			EncodeInt32(obj.SubscriptionIds.Length, stream);
			for (int ii = 0; ii < obj.SubscriptionIds.Length; ii++)
			{
				EncodeUInt32(obj.SubscriptionIds[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the DeleteSubscriptionsRequest from the stream.
		/// </summary>
		public static DeleteSubscriptionsRequest DecodeDeleteSubscriptionsRequest(Stream stream)
		{
			#pragma warning disable 168
			DeleteSubscriptionsRequest value = new DeleteSubscriptionsRequest();
			value.RequestHeader = DecodeRequestHeader(stream);
			// -1 leaves SubscriptionIds unallocated; a non-negative count is checked against the
			// remaining bytes first.
			Int32 nSubscriptionIds = DecodeInt32(stream);
			if (nSubscriptionIds > -1)
			{
				EnsureLengthFitsStream(nSubscriptionIds, stream);
				value.SubscriptionIds = new uint[nSubscriptionIds];
			}

			for (int ii = 0; ii < nSubscriptionIds; ii++)
			{
				value.SubscriptionIds[ii] = DecodeUInt32(stream);
			}

			return value;
		}
		#endregion

		#region DeleteSubscriptionsResponse

		/// <summary>
		/// Encodes the DeleteSubscriptionsResponse into the stream.
		/// </summary>
		public static void EncodeDeleteSubscriptionsResponse(DeleteSubscriptionsResponse obj, Stream stream)
		{
			if (obj == null) obj = new DeleteSubscriptionsResponse();

			EncodeResponseHeader(obj.ResponseHeader, stream);
			// The Results list is followed by DiagnosticInfos, so neither null branch returns
			// early here.
			if(obj.Results == null) 
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.Results.Length, stream);
				for (int ii = 0; ii < obj.Results.Length; ii++)
				{
					EncodeInt32((int)obj.Results[ii], stream);
				}
			}
			if(obj.DiagnosticInfos == null) 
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
		/// Decodes the DeleteSubscriptionsResponse from the stream.
		/// </summary>
		public static DeleteSubscriptionsResponse DecodeDeleteSubscriptionsResponse(Stream stream)
		{
			#pragma warning disable 168
			DeleteSubscriptionsResponse value = new DeleteSubscriptionsResponse();
			value.ResponseHeader = DecodeResponseHeader(stream);
			// Results and DiagnosticInfos are decoded in encoder order, each sized exactly to its
			// own count.
			Int32 nResults = DecodeInt32(stream);
			if (nResults > -1)
			{
				EnsureLengthFitsStream(nResults, stream);
				value.Results = new StatusCodes[nResults];
			}

			for (int ii = 0; ii < nResults; ii++)
			{
				value.Results[ii] = (StatusCodes)DecodeInt32(stream);
			}

			Int32 nDiagnosticInfos = DecodeInt32(stream);
			if (nDiagnosticInfos > -1)
			{
				EnsureLengthFitsStream(nDiagnosticInfos, stream);
				value.DiagnosticInfos = new DiagnosticInfo[nDiagnosticInfos];
			}

			for (int ii = 0; ii < nDiagnosticInfos; ii++)
			{
				value.DiagnosticInfos[ii] = DecodeDiagnosticInfo(stream);
			}

			return value;
		}
		#endregion

		#region ElementOperand

		/// <summary>
		/// Encodes the ElementOperand into the stream.
		/// </summary>
		public static void EncodeElementOperand(ElementOperand obj, Stream stream)
		{
			// A null operand becomes a default one, so a single UInt32 is always written.
			if (obj == null) obj = new ElementOperand();

			// The whole record is the one Index value, read back by DecodeElementOperand.
			EncodeUInt32(obj.Index, stream);
		}

		/// <summary>
		/// Decodes the ElementOperand from the stream.
		/// </summary>
		public static ElementOperand DecodeElementOperand(Stream stream)
		{
			#pragma warning disable 168
			ElementOperand value = new ElementOperand();
			value.Index = DecodeUInt32(stream);
			return value;
		}
		#endregion

		#region EndpointConfiguration

		/// <summary>
		/// Encodes the EndpointConfiguration into the stream.
		/// </summary>
		public static void EncodeEndpointConfiguration(EndpointConfiguration obj, Stream stream)
		{
			// A null configuration is encoded as a default one, so all nine fields are written.
			if (obj == null) obj = new EndpointConfiguration();

			// Nine fixed fields, eight Int32 values and one Boolean in second position; the
			// decoder must read them in exactly this sequence since no field carries a tag.
			EncodeInt32(obj.OperationTimeout, stream);
			EncodeBoolean(obj.UseBinaryEncoding, stream);
			EncodeInt32(obj.MaxStringLength, stream);
			EncodeInt32(obj.MaxByteStringLength, stream);
			EncodeInt32(obj.MaxArrayLength, stream);
			EncodeInt32(obj.MaxMessageSize, stream);
			EncodeInt32(obj.MaxBufferSize, stream);
			EncodeInt32(obj.ChannelLifetime, stream);
			EncodeInt32(obj.SecurityTokenLifetime, stream);
		}

		/// <summary>
		/// Decodes the EndpointConfiguration from the stream.
		/// </summary>
		public static EndpointConfiguration DecodeEndpointConfiguration(Stream stream)
		{
			#pragma warning disable 168
			EndpointConfiguration value = new EndpointConfiguration();
			// No arrays are involved, so this decoder performs no length checks and reads each
			// value once in wire order.
			value.OperationTimeout = DecodeInt32(stream);
			value.UseBinaryEncoding = DecodeBoolean(stream);
			value.MaxStringLength = DecodeInt32(stream);
			value.MaxByteStringLength = DecodeInt32(stream);
			value.MaxArrayLength = DecodeInt32(stream);
			value.MaxMessageSize = DecodeInt32(stream);
			value.MaxBufferSize = DecodeInt32(stream);
			value.ChannelLifetime = DecodeInt32(stream);
			value.SecurityTokenLifetime = DecodeInt32(stream);
			return value;
		}
		#endregion

		#region EUInformation

		/// <summary>
		/// Encodes the EUInformation into the stream.
		/// </summary>
		public static void EncodeEUInformation(EUInformation obj, Stream stream)
		{
			// Null input becomes a default EUInformation.
			if (obj == null) obj = new EUInformation();

			// String, Int32, then two localized texts; DecodeEUInformation mirrors this order.
			EncodeString(obj.NamespaceUri, stream);
			EncodeInt32(obj.UnitId, stream);
			EncodeLocalizedText(obj.DisplayName, stream);
			EncodeLocalizedText(obj.Description, stream);
		}

		/// <summary>
		/// Decodes the EUInformation from the stream.
		/// </summary>
		public static EUInformation DecodeEUInformation(Stream stream)
		{
			#pragma warning disable 168
			EUInformation value = new EUInformation();
			value.NamespaceUri = DecodeString(stream);
			value.UnitId = DecodeInt32(stream);
			value.DisplayName = DecodeLocalizedText(stream);
			value.Description = DecodeLocalizedText(stream);
			return value;
		}
		#endregion

		#region EventFieldList

		/// <summary>
		/// Encodes the EventFieldList into the stream.
		/// </summary>
		public static void EncodeEventFieldList(EventFieldList obj, Stream stream)
		{
			// Null input becomes a default EventFieldList, so a handle and a count are always
			// written.
			if (obj == null) obj = new EventFieldList();

			// ClientHandle precedes the field list, so the decoder reads it before the count.
			EncodeUInt32(obj.ClientHandle, stream);
			if(obj.EventFields == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.EventFields.Length, stream);
			for (int ii = 0; ii < obj.EventFields.Length; ii++)
			{
				// Each event field is written as a Variant, whatever value it holds.
				EncodeVariant(obj.EventFields[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the EventFieldList from the stream.
		/// </summary>
		public static EventFieldList DecodeEventFieldList(Stream stream)
		{
			#pragma warning disable 168
			EventFieldList value = new EventFieldList();
			value.ClientHandle = DecodeUInt32(stream);
			// -1 leaves EventFields unallocated; a checked non-negative count creates the Variant
			// array.
			Int32 nEventFields = DecodeInt32(stream);
			if (nEventFields > -1)
			{
				EnsureLengthFitsStream(nEventFields, stream);
				value.EventFields = new Variant[nEventFields];
			}

			for (int ii = 0; ii < nEventFields; ii++)
			{
				value.EventFields[ii] = DecodeVariant(stream);
			}

			return value;
		}
		#endregion

		#region HistoryEventFieldList

		/// <summary>
		/// Encodes the HistoryEventFieldList into the stream.
		/// </summary>
		public static void EncodeHistoryEventFieldList(HistoryEventFieldList obj, Stream stream)
		{
			// A null list is encoded as a default HistoryEventFieldList.
			if (obj == null) obj = new HistoryEventFieldList();

			// Unlike EventFieldList there is no handle, so the record is only the count and the
			// Variants, and the -1 case can return at once.
			if(obj.EventFields == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.EventFields.Length, stream);
			for (int ii = 0; ii < obj.EventFields.Length; ii++)
			{
				EncodeVariant(obj.EventFields[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the HistoryEventFieldList from the stream.
		/// </summary>
		public static HistoryEventFieldList DecodeHistoryEventFieldList(Stream stream)
		{
			#pragma warning disable 168
			HistoryEventFieldList value = new HistoryEventFieldList();
			// The count is the first thing read, since nothing precedes the list in this record.
			Int32 nEventFields = DecodeInt32(stream);
			if (nEventFields > -1)
			{
				EnsureLengthFitsStream(nEventFields, stream);
				value.EventFields = new Variant[nEventFields];
			}

			for (int ii = 0; ii < nEventFields; ii++)
			{
				value.EventFields[ii] = DecodeVariant(stream);
			}

			return value;
		}
		#endregion

		#region SimpleAttributeOperand

		/// <summary>
		/// Encodes the SimpleAttributeOperand into the stream.
		/// </summary>
		public static void EncodeSimpleAttributeOperand(SimpleAttributeOperand obj, Stream stream)
		{
			// A null operand becomes a default one, keeping all four fields on the wire.
			if (obj == null) obj = new SimpleAttributeOperand();

			EncodeNodeId(obj.TypeDefinitionId, stream);
			// BrowsePath sits between TypeDefinitionId and AttributeId, so its null case must fall
			// through rather than return.
			if(obj.BrowsePath == null) 
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.BrowsePath.Length, stream);
				for (int ii = 0; ii < obj.BrowsePath.Length; ii++)
				{
					EncodeQualifiedName(obj.BrowsePath[ii], stream);
				}
			}
			EncodeUInt32(obj.AttributeId, stream);
			// IndexRange is the final field and is written as a plain string.
			EncodeString(obj.IndexRange, stream);
		}

		/// <summary>
		/// Decodes the SimpleAttributeOperand from the stream.
		/// </summary>
		public static SimpleAttributeOperand DecodeSimpleAttributeOperand(Stream stream)
		{
			#pragma warning disable 168
			SimpleAttributeOperand value = new SimpleAttributeOperand();
			value.TypeDefinitionId = DecodeNodeId(stream);
			// -1 leaves BrowsePath unallocated; otherwise each QualifiedName is read in path
			// order.
			Int32 nBrowsePath = DecodeInt32(stream);
			if (nBrowsePath > -1)
			{
				EnsureLengthFitsStream(nBrowsePath, stream);
				value.BrowsePath = new QualifiedName[nBrowsePath];
			}

			for (int ii = 0; ii < nBrowsePath; ii++)
			{
				value.BrowsePath[ii] = DecodeQualifiedName(stream);
			}

			// Read after the last path element, since AttributeId follows the browse path on the
			// wire.
			value.AttributeId = DecodeUInt32(stream);
			value.IndexRange = DecodeString(stream);
			return value;
		}
		#endregion

		#region EventFilter

		/// <summary>
		/// Encodes the EventFilter into the stream.
		/// </summary>
		public static void EncodeEventFilter(EventFilter obj, Stream stream)
		{
			// A null filter becomes a default EventFilter.
			if (obj == null) obj = new EventFilter();

			// SelectClauses is followed by WhereClause, so both null branches continue to the
			// content filter below.
			if(obj.SelectClauses == null) 
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.SelectClauses.Length, stream);
				for (int ii = 0; ii < obj.SelectClauses.Length; ii++)
				{
					// EncodeSimpleAttributeOperand replaces a null clause with a default operand,
					// so null entries decode as default operands.
					EncodeSimpleAttributeOperand(obj.SelectClauses[ii], stream);
				}
			}
			// The where clause is written by EncodeContentFilter after every select clause.
			EncodeContentFilter(obj.WhereClause, stream);
		}

		/// <summary>
		/// Decodes the EventFilter from the stream.
		/// </summary>
		public static EventFilter DecodeEventFilter(Stream stream)
		{
			#pragma warning disable 168
			EventFilter value = new EventFilter();
			// The select clause count comes first; -1 leaves SelectClauses unallocated.
			Int32 nSelectClauses = DecodeInt32(stream);
			if (nSelectClauses > -1)
			{
				EnsureLengthFitsStream(nSelectClauses, stream);
				value.SelectClauses = new SimpleAttributeOperand[nSelectClauses];
			}

			for (int ii = 0; ii < nSelectClauses; ii++)
			{
				value.SelectClauses[ii] = DecodeSimpleAttributeOperand(stream);
			}

			// Only reached once all select clauses are consumed, matching the encoder's order.
			value.WhereClause = DecodeContentFilter(stream);
			return value;
		}
		#endregion

		#region EventFilterResult

		/// <summary>
		/// Encodes the EventFilterResult into the stream.
		/// </summary>
		public static void EncodeEventFilterResult(EventFilterResult obj, Stream stream)
		{
			// A null result becomes a default EventFilterResult.
			if (obj == null) obj = new EventFilterResult();

			// Two lists and then a content filter result follow, so each null case writes -1 and
			// continues instead of returning.
			if(obj.SelectClauseResults == null) 
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.SelectClauseResults.Length, stream);
				for (int ii = 0; ii < obj.SelectClauseResults.Length; ii++)
				{
					// Select clause results are status codes sent as Int32 values.
					EncodeInt32((int)obj.SelectClauseResults[ii], stream);
				}
			}
			if(obj.SelectClauseDiagnosticInfos == null) 
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.SelectClauseDiagnosticInfos.Length, stream);
				for (int ii = 0; ii < obj.SelectClauseDiagnosticInfos.Length; ii++)
				{
					EncodeDiagnosticInfo(obj.SelectClauseDiagnosticInfos[ii], stream);
				}
			}
			// The where clause result comes after both select clause lists.
			EncodeContentFilterResult(obj.WhereClauseResult, stream);
		}

		/// <summary>
		/// Decodes the EventFilterResult from the stream.
		/// </summary>
		public static EventFilterResult DecodeEventFilterResult(Stream stream)
		{
			#pragma warning disable 168
			EventFilterResult value = new EventFilterResult();
			// Two counted lists are read in turn, each checked and allocated only when its count
			// is non-negative.
			Int32 nSelectClauseResults = DecodeInt32(stream);
			if (nSelectClauseResults > -1)
			{
				EnsureLengthFitsStream(nSelectClauseResults, stream);
				value.SelectClauseResults = new StatusCodes[nSelectClauseResults];
			}

			for (int ii = 0; ii < nSelectClauseResults; ii++)
			{
				value.SelectClauseResults[ii] = (StatusCodes)DecodeInt32(stream);
			}

			Int32 nSelectClauseDiagnosticInfos = DecodeInt32(stream);
			if (nSelectClauseDiagnosticInfos > -1)
			{
				EnsureLengthFitsStream(nSelectClauseDiagnosticInfos, stream);
				value.SelectClauseDiagnosticInfos = new DiagnosticInfo[nSelectClauseDiagnosticInfos];
			}

			for (int ii = 0; ii < nSelectClauseDiagnosticInfos; ii++)
			{
				value.SelectClauseDiagnosticInfos[ii] = DecodeDiagnosticInfo(stream);
			}

			// Read last because the encoder writes it after both select clause lists.
			value.WhereClauseResult = DecodeContentFilterResult(stream);
			return value;
		}
		#endregion

		#region EventNotification

		/// <summary>
		/// Encodes the EventNotification into the stream.
		/// </summary>
		public static void EncodeEventNotification(EventNotification obj, Stream stream)
		{
			// A null notification becomes a default EventNotification.
			if (obj == null) obj = new EventNotification();

			// Events is the only field, so the -1 case can return at once.
			if(obj.Events == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.Events.Length, stream);
			for (int ii = 0; ii < obj.Events.Length; ii++)
			{
				// Each event goes through EncodeEventFieldList, which itself writes a handle and a
				// Variant list, so a null event is sent as a default EventFieldList.
				EncodeEventFieldList(obj.Events[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the EventNotification from the stream.
		/// </summary>
		public static EventNotification DecodeEventNotification(Stream stream)
		{
			#pragma warning disable 168
			EventNotification value = new EventNotification();
			// -1 leaves Events unallocated; a checked count sizes the array and each slot is
			// filled by DecodeEventFieldList.
			Int32 nEvents = DecodeInt32(stream);
			if (nEvents > -1)
			{
				EnsureLengthFitsStream(nEvents, stream);
				value.Events = new EventFieldList[nEvents];
			}

			for (int ii = 0; ii < nEvents; ii++)
			{
				value.Events[ii] = DecodeEventFieldList(stream);
			}

			return value;
		}
		#endregion

		#region FindServersRequest

		/// <summary>
		/// Encodes the FindServersRequest into the stream.
		/// </summary>
		public static void EncodeFindServersRequest(FindServersRequest obj, Stream stream)
		{
			if (obj == null) obj = new FindServersRequest();

			// Header and EndpointUrl come before two string lists, LocaleIds and then ServerUris.
			EncodeRequestHeader(obj.RequestHeader, stream);
			EncodeString(obj.EndpointUrl, stream);
			// LocaleIds is not last, so its null case falls through to ServerUris.
			if(obj.LocaleIds == null) 
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.LocaleIds.Length, stream);
				for (int ii = 0; ii < obj.LocaleIds.Length; ii++)
				{
					EncodeString(obj.LocaleIds[ii], stream);
				}
			}
			// ServerUris ends the record, so returning after -1 is safe here.
			if(obj.ServerUris == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.ServerUris.Length, stream);
			for (int ii = 0; ii < obj.ServerUris.Length; ii++)
			{
				EncodeString(obj.ServerUris[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the FindServersRequest from the stream.
		/// </summary>
		public static FindServersRequest DecodeFindServersRequest(Stream stream)
		{
			#pragma warning disable 168
			FindServersRequest value = new FindServersRequest();
			value.RequestHeader = DecodeRequestHeader(stream);
			value.EndpointUrl = DecodeString(stream);
			// Each of the two string lists is read with its own count, length check and loop, in
			// encoder order.
			Int32 nLocaleIds = DecodeInt32(stream);
			if (nLocaleIds > -1)
			{
				EnsureLengthFitsStream(nLocaleIds, stream);
				value.LocaleIds = new string[nLocaleIds];
			}

			for (int ii = 0; ii < nLocaleIds; ii++)
			{
				value.LocaleIds[ii] = DecodeString(stream);
			}

			Int32 nServerUris = DecodeInt32(stream);
			if (nServerUris > -1)
			{
				EnsureLengthFitsStream(nServerUris, stream);
				value.ServerUris = new string[nServerUris];
			}

			for (int ii = 0; ii < nServerUris; ii++)
			{
				value.ServerUris[ii] = DecodeString(stream);
			}

			return value;
		}
		#endregion

		#region FindServersResponse

		/// <summary>
		/// Encodes the FindServersResponse into the stream.
		/// </summary>
		public static void EncodeFindServersResponse(FindServersResponse obj, Stream stream)
		{
			// A null response becomes a default FindServersResponse.
			if (obj == null) obj = new FindServersResponse();

			EncodeResponseHeader(obj.ResponseHeader, stream);
			if(obj.Servers == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.Servers.Length, stream);
			for (int ii = 0; ii < obj.Servers.Length; ii++)
			{
				// Each server entry is written through EncodeApplicationDescription, in array
				// order.
				EncodeApplicationDescription(obj.Servers[ii], stream);
			}
		}

		/// <summary>
		/// Decodes the FindServersResponse from the stream.
		/// </summary>
		public static FindServersResponse DecodeFindServersResponse(Stream stream)
		{
			#pragma warning disable 168
			FindServersResponse value = new FindServersResponse();
			value.ResponseHeader = DecodeResponseHeader(stream);
			// -1 leaves Servers unallocated; a checked count sizes the array of
			// ApplicationDescription records.
			Int32 nServers = DecodeInt32(stream);
			if (nServers > -1)
			{
				EnsureLengthFitsStream(nServers, stream);
				value.Servers = new ApplicationDescription[nServers];
			}

			for (int ii = 0; ii < nServers; ii++)
			{
				value.Servers[ii] = DecodeApplicationDescription(stream);
			}

			return value;
		}
		#endregion

		#region GetEndpointsRequest

		/// <summary>
		/// Encodes the GetEndpointsRequest into the stream.
		/// </summary>
		public static void EncodeGetEndpointsRequest(GetEndpointsRequest obj, Stream stream)
		{
			if (obj == null) obj = new GetEndpointsRequest();

			// Same layout as FindServersRequest except that the final list is ProfileUris.
			EncodeRequestHeader(obj.RequestHeader, stream);
			EncodeString(obj.EndpointUrl, stream);
			if(obj.LocaleIds == null) 
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.LocaleIds.Length, stream);
				for (int ii = 0; ii < obj.LocaleIds.Length; ii++)
				{
					EncodeString(obj.LocaleIds[ii], stream);
				}
			}
			// ProfileUris is the final field, so returning after -1 completes the record.
			if(obj.ProfileUris == null) 
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.ProfileUris.Length, stream);
			for (int ii = 0; ii < obj.ProfileUris.Length; ii++)
			{
				EncodeString(obj.ProfileUris[ii], stream);
			}
		}
		#endregion

		/// <summary>
		/// Ensures that an array length read from the stream does not exceed the bytes left in it.
		/// </summary>
		private static void EnsureLengthFitsStream(int length, Stream stream)
		{
			// Length and Position are read only when CanSeek is true, since a stream that cannot
			// seek may not report them; such streams skip the check. Example: Length 100 and
			// Position 96 leave 4 bytes, so a count of 10 throws while a count of 4 passes. The
			// check bounds the count against remaining bytes, not the total size of the elements
			// that follow.
			if (stream.CanSeek && length > stream.Length - stream.Position)
			{
				// Thrown after the count has been read and before any array is created, so the
				// caller sees the failure without an allocation.
				throw new EndOfStreamException();
			}
		}
	}
}

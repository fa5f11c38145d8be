/*
 * Converts OPC UA binary structures for notifications, object nodes, secure-channel opening,
 * publishing, querying and history-read details to and from streams, with one Encode and one
 * Decode method per type. Each encoder writes fields in a fixed order and its decoder reads them
 * back in exactly that order. Nothing in the byte stream marks where a field starts, so the two
 * sides must change together. Arrays go out as an Int32 count followed by the elements, with -1
 * standing for a null array; decoders pass each count through ValidateArrayLength before
 * allocating. A null object is encoded as a freshly constructed default instance, and the
 * byte-buffer overloads wrap a slice of the buffer in a MemoryStream and advance the caller's
 * offset by the bytes used.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Opc;
using Opc.Types;

namespace Opc.Serializing
{
	/// <summary>
	/// A object to serialize objects using OPC UA binary serialization.
	/// </summary>
	public partial class Serialize
	{
		/// <summary>
		/// Returns the count unchanged, or throws EndOfStreamException when a seekable stream has
		/// fewer bytes left than the count claims. For example, with Length 100 and Position 90, a
		/// count of 20 gives 20 &gt; 10 and throws, while a count of 10 passes. Zero and negative
		/// counts pass through untouched, so callers can still tell an empty array from a null one.
		/// A stream that cannot seek is not checked at all.
		/// </summary>
		private static int ValidateArrayLength(int length, Stream stream)
		{
			// every encoded element occupies at least one byte of the remaining input
			if (length > 0 && stream.CanSeek && length > stream.Length - stream.Position)
				throw new EndOfStreamException();
			return length;
		}

		#region NotificationMessage

		/// <summary>
		/// Reads the sequence number, the publish time and then a counted array of extension
		/// objects, in the same order the notification message is written elsewhere in this class.
		/// </summary>
		public static NotificationMessage DecodeNotificationMessage(Stream stream)
		{
			NotificationMessage value = new NotificationMessage();
			value.SequenceNumber = DecodeUInt32(stream);
			value.PublishTime = DecodeDateTime(stream);
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			// A count of -1, or any other negative count, leaves NotificationData null because the
			// loop never runs; a count of 0 gives an empty array rather than null.
			if (length > -1)
			{
				value.NotificationData = new ExtensionObject[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.NotificationData[i] = DecodeExtensionObject(stream);
			}
			return value;
		}
		#endregion
		#region ObjectAttributes

		/// <summary>
		/// Writes the attribute set of an object node, ending with the single EventNotifier byte; a
		/// null argument is replaced by a default instance so the full field layout is still
		/// written.
		/// </summary>
		public static void EncodeObjectAttributes(ObjectAttributes obj, Stream stream)
		{
			if(obj == null)
				obj = new ObjectAttributes();
			// The attribute mask is cast to Int32 for the wire, and DecodeObjectAttributes casts
			// it back, so the mask keeps its bit pattern in both directions.
			EncodeInt32((int)obj.SpecifiedAttributes, stream);
			EncodeLocalizedText(obj.DisplayName, stream);
			EncodeLocalizedText(obj.Description, stream);
			EncodeUInt32(obj.WriteMask, stream);
			EncodeUInt32(obj.UserWriteMask, stream);
			EncodeByte(obj.EventNotifier, stream);
		}

		/// <summary>
		/// C# evaluates object-initializer assignments in textual order, so each Decode call here
		/// consumes bytes in the same sequence the encoder wrote them; reordering these lines would
		/// misread every later field.
		/// </summary>
		public static ObjectAttributes DecodeObjectAttributes(Stream stream)
		{
			return new ObjectAttributes
			{
				SpecifiedAttributes = (NodeAttributesMask)DecodeInt32(stream),
				DisplayName = DecodeLocalizedText(stream),
				Description = DecodeLocalizedText(stream),
				WriteMask = DecodeUInt32(stream),
				UserWriteMask = DecodeUInt32(stream),
				EventNotifier = DecodeByte(stream)
			};
		}
		#endregion
		#region ObjectNode

		/// <summary>
		/// Writes an object node's identity and naming fields, its counted reference list and
		/// finally its EventNotifier byte.
		/// </summary>
		public static void EncodeObjectNode(ObjectNode obj, Stream stream)
		{
			if(obj == null)
				obj = new ObjectNode();
			EncodeNodeId(obj.NodeId, stream);
			EncodeInt32((int)obj.NodeClass, stream);
			EncodeQualifiedName(obj.BrowseName, stream);
			EncodeLocalizedText(obj.DisplayName, stream);
			EncodeLocalizedText(obj.Description, stream);
			EncodeUInt32(obj.WriteMask, stream);
			EncodeUInt32(obj.UserWriteMask, stream);
			// A null reference list is written as the count -1 and no elements, which
			// DecodeObjectNode turns back into a null list.
			if(obj.References == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.References.Count, stream);
				for(int i = 0; i < obj.References.Count; i ++)
				{
					EncodeReferenceNode(obj.References[i], stream);
				}
			}
			// EventNotifier follows the reference elements, so the decoder can only find it after
			// it has read every reference.
			EncodeByte(obj.EventNotifier, stream);
		}

		/// <summary>
		/// Mirrors EncodeObjectNode field by field; the reference count controls how many
		/// ReferenceNode records are read before the trailing EventNotifier byte.
		/// </summary>
		public static ObjectNode DecodeObjectNode(Stream stream)
		{
			ObjectNode value = new ObjectNode();
			value.NodeId = DecodeNodeId(stream);
			value.NodeClass = (NodeClass)DecodeInt32(stream);
			value.BrowseName = DecodeQualifiedName(stream);
			value.DisplayName = DecodeLocalizedText(stream);
			value.Description = DecodeLocalizedText(stream);
			value.WriteMask = DecodeUInt32(stream);
			value.UserWriteMask = DecodeUInt32(stream);
			// On a seekable stream ValidateArrayLength keeps the list capacity below the bytes
			// remaining, so a corrupt count fails before allocation instead of reserving a huge
			// list.
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				// The List is created only for non-negative counts, so a count of 0 yields an
				// empty list while -1 leaves References null.
				value.References = new List<ReferenceNode>(length);
			}
			for (int i = 0; i < length; i ++)
			{
				value.References.Add(DecodeReferenceNode(stream));
			}
			value.EventNotifier = DecodeByte(stream);
			return value;
		}
		#endregion
		#region ObjectTypeAttributes

		/// <summary>
		/// Same layout as the object attributes up to UserWriteMask, but it ends with the
		/// IsAbstract boolean instead of an EventNotifier byte.
		/// </summary>
		public static void EncodeObjectTypeAttributes(ObjectTypeAttributes obj, Stream stream)
		{
			if(obj == null)
				obj = new ObjectTypeAttributes();
			EncodeInt32((int)obj.SpecifiedAttributes, stream);
			EncodeLocalizedText(obj.DisplayName, stream);
			EncodeLocalizedText(obj.Description, stream);
			EncodeUInt32(obj.WriteMask, stream);
			EncodeUInt32(obj.UserWriteMask, stream);
			EncodeBoolean(obj.IsAbstract, stream);
		}

		public static ObjectTypeAttributes DecodeObjectTypeAttributes(Stream stream)
		{
			return new ObjectTypeAttributes
			{
				SpecifiedAttributes = (NodeAttributesMask)DecodeInt32(stream),
				DisplayName = DecodeLocalizedText(stream),
				Description = DecodeLocalizedText(stream),
				WriteMask = DecodeUInt32(stream),
				UserWriteMask = DecodeUInt32(stream),
				IsAbstract = DecodeBoolean(stream)
			};
		}
		#endregion
		#region ObjectTypeNode

		/// <summary>
		/// Same layout as EncodeObjectNode except for the last field, which is the IsAbstract
		/// boolean instead of the EventNotifier byte.
		/// </summary>
		public static void EncodeObjectTypeNode(ObjectTypeNode obj, Stream stream)
		{
			if (obj == null)
				obj = new ObjectTypeNode();
			EncodeNodeId(obj.NodeId, stream);
			EncodeInt32((int)obj.NodeClass, stream);
			EncodeQualifiedName(obj.BrowseName, stream);
			EncodeLocalizedText(obj.DisplayName, stream);
			EncodeLocalizedText(obj.Description, stream);
			EncodeUInt32(obj.WriteMask, stream);
			EncodeUInt32(obj.UserWriteMask, stream);
			// Null references become the count -1, matching the null check in
			// DecodeObjectTypeNode.
			if (obj.References == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.References.Count, stream);
				for (int i = 0; i < obj.References.Count; i++)
				{
					EncodeReferenceNode(obj.References[i], stream);
				}
			}
			EncodeBoolean(obj.IsAbstract, stream);
		}

		/// <summary>
		/// Reads the object-type node in encoder order; the IsAbstract flag is read only after all
		/// reference records.
		/// </summary>
		public static ObjectTypeNode DecodeObjectTypeNode(Stream stream)
		{
			ObjectTypeNode value = new ObjectTypeNode();
			value.NodeId = DecodeNodeId(stream);
			value.NodeClass = (NodeClass)DecodeInt32(stream);
			value.BrowseName = DecodeQualifiedName(stream);
			value.DisplayName = DecodeLocalizedText(stream);
			value.Description = DecodeLocalizedText(stream);
			value.WriteMask = DecodeUInt32(stream);
			value.UserWriteMask = DecodeUInt32(stream);
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.References = new List<ReferenceNode>(length);
			}
			for (int i = 0; i < length; i++)
			{
				value.References.Add(DecodeReferenceNode(stream));
			}
			value.IsAbstract = DecodeBoolean(stream);
			return value;
		}
		#endregion
		#region OpenSecureChannelRequest

		/// <summary>
		/// Writes the request header, protocol version, the request type and security mode as Int32
		/// enum values, the client nonce and the requested lifetime, in that order.
		/// </summary>
		public static void EncodeOpenSecureChannelRequest(OpenSecureChannelRequest obj, Stream stream)
		{
			if(obj == null)
				obj = new OpenSecureChannelRequest();
			EncodeRequestHeader(obj.RequestHeader, stream);
			EncodeUInt32(obj.ClientProtocolVersion, stream);
			EncodeInt32((int)obj.RequestType, stream);
			EncodeInt32((int)obj.SecurityMode, stream);
			EncodeByteString(obj.ClientNonce, stream);
			EncodeUInt32(obj.RequestedLifetime, stream);
		}

		/// <summary>
		/// Decodes from a byte array starting at offset and, on return, moves offset past the bytes
		/// the request used so the caller can continue with whatever follows.
		/// </summary>
		public static OpenSecureChannelRequest DecodeOpenSecureChannelRequest(byte[] buffer, ref int offset)
		{
			// The stream covers only buffer[offset..end] and is read-only, so its Position counts
			// bytes consumed from offset, not from the start of the buffer.
			MemoryStream istrm = new MemoryStream(buffer, offset, buffer.Length - offset, false);
			OpenSecureChannelRequest obj = DecodeOpenSecureChannelRequest(istrm);
			// For example, with offset 8 and a request that uses 40 bytes, Position ends at 40 and
			// offset becomes 48.
			offset += (int)istrm.Position;
			return obj;
		}

		/// <summary>
		/// The enum fields are read as Int32 and cast; a value with no matching enum member is kept
		/// as the raw number.
		/// </summary>
		public static OpenSecureChannelRequest DecodeOpenSecureChannelRequest(Stream stream)
		{
			return new OpenSecureChannelRequest
			{
				RequestHeader = DecodeRequestHeader(stream),
				ClientProtocolVersion = DecodeUInt32(stream),
				RequestType = (SecurityTokenRequestType)DecodeInt32(stream),
				SecurityMode = (MessageSecurityMode)DecodeInt32(stream),
				ClientNonce = DecodeByteString(stream),
				RequestedLifetime = DecodeUInt32(stream)
			};
		}
		#endregion
		#region OpenSecureChannelResponse

		/// <summary>
		/// Encodes into a caller-owned byte array at offset and advances offset by the bytes
		/// written.
		/// </summary>
		public static void EncodeOpenSecureChannelResponse(OpenSecureChannelResponse obj, byte[] buffer, ref int offset)
		{
			// A MemoryStream over a fixed buffer slice cannot grow, so if the response needs more
			// than buffer.Length - offset bytes the write throws NotSupportedException and offset
			// is left unchanged.
			MemoryStream ostrm = new MemoryStream(buffer, offset, buffer.Length - offset, true);
			EncodeOpenSecureChannelResponse(obj, ostrm);
			// For example, with offset 16 and a response that writes 60 bytes, offset becomes 76.
			offset += (int)ostrm.Position;
		}
		
		/// <summary>
		/// Writes the response header, server protocol version, the nested channel security token
		/// and the server nonce, in that order.
		/// </summary>
		public static void EncodeOpenSecureChannelResponse(OpenSecureChannelResponse obj, Stream stream)
		{
			if(obj == null)
				obj = new OpenSecureChannelResponse();
			EncodeResponseHeader(obj.ResponseHeader, stream);
			EncodeUInt32(obj.ServerProtocolVersion, stream);
			EncodeChannelSecurityToken(obj.SecurityToken, stream);
			EncodeByteString(obj.ServerNonce, stream);
		}

		public static OpenSecureChannelResponse DecodeOpenSecureChannelResponse(Stream stream)
		{
			return new OpenSecureChannelResponse
			{
				ResponseHeader = DecodeResponseHeader(stream),
				ServerProtocolVersion = DecodeUInt32(stream),
				SecurityToken = DecodeChannelSecurityToken(stream),
				ServerNonce = DecodeByteString(stream)
			};
		}

		/// <summary>
		/// Same pattern as the request overload: read from a read-only slice starting at offset,
		/// then advance offset by the stream's final Position.
		/// </summary>
		public static OpenSecureChannelResponse DecodeOpenSecureChannelResponse(byte[] buffer, ref int offset)
		{
			MemoryStream istrm = new MemoryStream(buffer, offset, buffer.Length - offset, false);
			OpenSecureChannelResponse obj = DecodeOpenSecureChannelResponse(istrm);
			offset += (int)istrm.Position;
			return obj;
		}
		#endregion
		#region ParsingResult

		/// <summary>
		/// Writes a status code followed by two independently counted arrays: status codes as Int32
		/// values, then diagnostic infos.
		/// </summary>
		public static void EncodeParsingResult(ParsingResult obj, Stream stream)
		{
			if(obj == null)
				obj = new ParsingResult();
			EncodeInt32((int)obj.StatusCode, stream);
			if (obj.DataStatusCodes == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.DataStatusCodes.Length, stream);
				for (int i = 0; i < obj.DataStatusCodes.Length; i ++)
				{
					EncodeInt32((int)obj.DataStatusCodes[i], stream);
				}
			}
			// The early return is valid only because the diagnostic array is the last field; any
			// field added after it would have to be written on both paths.
			if (obj.DataDiagnosticInfos == null)
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.DataDiagnosticInfos.Length, stream);
			for (int i = 0; i < obj.DataDiagnosticInfos.Length; i ++)
			{
				EncodeDiagnosticInfo(obj.DataDiagnosticInfos[i], stream);
			}
		}

		/// <summary>
		/// Each of the two arrays carries its own count, so length and length0 are validated and
		/// applied separately; a null first array does not affect the second.
		/// </summary>
		public static ParsingResult DecodeParsingResult(Stream stream)
		{
			ParsingResult value = new ParsingResult();
			value.StatusCode = (StatusCodes)DecodeInt32(stream);
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.DataStatusCodes = new StatusCodes[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.DataStatusCodes[i] = (StatusCodes)DecodeInt32(stream);
			}
			int length0 = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length0 > -1)
			{
				value.DataDiagnosticInfos = new DiagnosticInfo[length0];
			}
			for (int i = 0; i < length0; i ++)
			{
				value.DataDiagnosticInfos[i] = DecodeDiagnosticInfo(stream);
			}
			return value;
		}
		#endregion
		#region StatusResult

		/// <summary>
		/// A single status code followed by one diagnostic info, not an array, so no count is
		/// written.
		/// </summary>
		public static void EncodeStatusResult(StatusResult obj, Stream stream)
		{
			if(obj == null)
				obj = new StatusResult();
			EncodeInt32((int)obj.StatusCode, stream);
			EncodeDiagnosticInfo(obj.DiagnosticInfo, stream);
		}

		public static StatusResult DecodeStatusResult(Stream stream)
		{
			return new StatusResult
			{
				StatusCode = (StatusCodes)DecodeInt32(stream),
				DiagnosticInfo = DecodeDiagnosticInfo(stream)
			};
		}
		#endregion
		#region ProgramDiagnosticDataType

		/// <summary>
		/// Writes session and client identity, two timestamps, the last method name and session,
		/// two counted argument arrays, the call time and a nested status result.
		/// </summary>
		public static void EncodeProgramDiagnosticDataType(ProgramDiagnosticDataType obj, Stream stream)
		{
			if(obj == null)
				obj = new ProgramDiagnosticDataType();
			EncodeNodeId(obj.CreateSessionId, stream);
			EncodeString(obj.CreateClientName, stream);
			EncodeDateTime(obj.InvocationCreationTime, stream);
			EncodeDateTime(obj.LastTransitionTime, stream);
			EncodeString(obj.LastMethodCall, stream);
			EncodeNodeId(obj.LastMethodSessionId, stream);
			// Input and output argument arrays each get their own count or -1, so either one can
			// be null independently of the other.
			if (obj.LastMethodInputArguments == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.LastMethodInputArguments.Length, stream);
				for (int i = 0; i < obj.LastMethodInputArguments.Length; i ++)
				{
					EncodeArgument(obj.LastMethodInputArguments[i], stream);
				}
			}
			if (obj.LastMethodOutputArguments == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.LastMethodOutputArguments.Length, stream);
				for (int i = 0; i < obj.LastMethodOutputArguments.Length; i ++)
				{
					EncodeArgument(obj.LastMethodOutputArguments[i], stream);
				}
			}
			EncodeDateTime(obj.LastMethodCallTime, stream);
			// The nested status result is written last, using EncodeStatusResult, which itself
			// replaces a null value with a default instance.
			EncodeStatusResult(obj.LastMethodReturnStatus, stream);
		}

		/// <summary>
		/// Reads fields in encoder order; the call time and return status can only be located after
		/// both argument arrays have been fully read.
		/// </summary>
		public static ProgramDiagnosticDataType DecodeProgramDiagnosticDataType(Stream stream)
		{
			ProgramDiagnosticDataType value = new ProgramDiagnosticDataType();
			value.CreateSessionId = DecodeNodeId(stream);
			value.CreateClientName = DecodeString(stream);
			value.InvocationCreationTime = DecodeDateTime(stream);
			value.LastTransitionTime = DecodeDateTime(stream);
			value.LastMethodCall = DecodeString(stream);
			value.LastMethodSessionId = DecodeNodeId(stream);
			// The input argument count is validated against the bytes left at this point, before
			// the output argument count has been read.
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.LastMethodInputArguments = new Argument[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.LastMethodInputArguments[i] = DecodeArgument(stream);
			}
			int length0 = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length0 > -1)
			{
				value.LastMethodOutputArguments = new Argument[length0];
			}
			for (int i = 0; i < length0; i ++)
			{
				value.LastMethodOutputArguments[i] = DecodeArgument(stream);
			}
			value.LastMethodCallTime = DecodeDateTime(stream);
			value.LastMethodReturnStatus = DecodeStatusResult(stream);
			return value;
		}
		#endregion
		#region SubscriptionAcknowledgement

		/// <summary>
		/// Two UInt32 fields in fixed order: the subscription id, then the sequence number being
		/// acknowledged.
		/// </summary>
		public static void EncodeSubscriptionAcknowledgement(SubscriptionAcknowledgement obj, Stream stream)
		{
			if(obj == null)
				obj = new SubscriptionAcknowledgement();
			EncodeUInt32(obj.SubscriptionId, stream);
			EncodeUInt32(obj.SequenceNumber, stream);
		}

		public static SubscriptionAcknowledgement DecodeSubscriptionAcknowledgement(Stream stream)
		{
			return new SubscriptionAcknowledgement
			{
				SubscriptionId = DecodeUInt32(stream),
				SequenceNumber = DecodeUInt32(stream)
			};
		}
		#endregion
		#region PublishRequest

		/// <summary>
		/// Writes the request header and then a counted array of acknowledgements; each element
		/// goes through EncodeSubscriptionAcknowledgement, which writes defaults for a null entry.
		/// </summary>
		public static void EncodePublishRequest(PublishRequest obj, Stream stream)
		{
			if(obj == null)
				obj = new PublishRequest();
			EncodeRequestHeader(obj.RequestHeader, stream);
			// The acknowledgement array is the last field, so returning after writing -1 leaves
			// nothing out.
			if (obj.SubscriptionAcknowledgements == null)
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.SubscriptionAcknowledgements.Length, stream);
			for (int i = 0; i < obj.SubscriptionAcknowledgements.Length; i ++)
			{
				EncodeSubscriptionAcknowledgement(obj.SubscriptionAcknowledgements[i], stream);
			}
		}

		/// <summary>
		/// A -1 count leaves SubscriptionAcknowledgements null, and 0 gives an empty array.
		/// </summary>
		public static PublishRequest DecodePublishRequest(Stream stream)
		{
			PublishRequest value = new PublishRequest();
			value.RequestHeader = DecodeRequestHeader(stream);
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.SubscriptionAcknowledgements = new SubscriptionAcknowledgement[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.SubscriptionAcknowledgements[i] = DecodeSubscriptionAcknowledgement(stream);
			}
			return value;
		}
		#endregion
		#region PublishResponse

		/// <summary>
		/// Layout: header, subscription id, a counted sequence-number array, the more-notifications
		/// flag, the nested notification message, then counted result and diagnostic arrays.
		/// </summary>
		public static void EncodePublishResponse(PublishResponse obj, Stream stream)
		{
			if(obj == null)
				obj = new PublishResponse();
			EncodeResponseHeader(obj.ResponseHeader, stream);
			EncodeUInt32(obj.SubscriptionId, stream);
			if (obj.AvailableSequenceNumbers == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.AvailableSequenceNumbers.Length, stream);
				for (int i = 0; i < obj.AvailableSequenceNumbers.Length; i ++)
				{
					EncodeUInt32(obj.AvailableSequenceNumbers[i], stream);
				}
			}
			EncodeBoolean(obj.MoreNotifications, stream);
			// The nested notification message sits between the arrays, so the decoder must read it
			// completely before it reaches the Results count.
			EncodeNotificationMessage(obj.NotificationMessage, stream);
			if (obj.Results == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.Results.Length, stream);
				for (int i = 0; i < obj.Results.Length; i ++)
				{
					// Result status codes are written as Int32 values and cast back to StatusCodes
					// by DecodePublishResponse.
					EncodeInt32((int)obj.Results[i], stream);
				}
			}
			// DiagnosticInfos is the final field, which is why returning right after writing -1 is
			// allowed here.
			if (obj.DiagnosticInfos == null)
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.DiagnosticInfos.Length, stream);
			for (int i = 0; i < obj.DiagnosticInfos.Length; i ++)
			{
				EncodeDiagnosticInfo(obj.DiagnosticInfos[i], stream);
			}
		}

		/// <summary>
		/// Three separate counts (length, length0, length1) are read at their own positions in the
		/// stream, each validated against the bytes left at that moment.
		/// </summary>
		public static PublishResponse DecodePublishResponse(Stream stream)
		{
			PublishResponse value = new PublishResponse();
			value.ResponseHeader = DecodeResponseHeader(stream);
			value.SubscriptionId = DecodeUInt32(stream);
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.AvailableSequenceNumbers = new uint[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.AvailableSequenceNumbers[i] = DecodeUInt32(stream);
			}
			value.MoreNotifications = DecodeBoolean(stream);
			// DecodeNotificationMessage reads its own counted extension-object array, which ends
			// before the Results count begins.
			value.NotificationMessage = DecodeNotificationMessage(stream);
			int length0 = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length0 > -1)
			{
				value.Results = new StatusCodes[length0];
			}
			for (int i = 0; i < length0; i ++)
			{
				value.Results[i] = (StatusCodes)DecodeInt32(stream);
			}
			int length1 = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length1 > -1)
			{
				value.DiagnosticInfos = new DiagnosticInfo[length1];
			}
			for (int i = 0; i < length1; i ++)
			{
				value.DiagnosticInfos[i] = DecodeDiagnosticInfo(stream);
			}
			return value;
		}
		#endregion
		#region QueryDataSet

		/// <summary>
		/// Writes two expanded node ids and then a counted array of variants; the variant array is
		/// the last field, so the null path returns early.
		/// </summary>
		public static void EncodeQueryDataSet(QueryDataSet obj, Stream stream)
		{
			if(obj == null)
				obj = new QueryDataSet();
			EncodeExpandedNodeId(obj.NodeId, stream);
			EncodeExpandedNodeId(obj.TypeDefinitionNode, stream);
			if (obj.Values == null)
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.Values.Length, stream);
			for (int i = 0; i < obj.Values.Length; i ++)
			{
				EncodeVariant(obj.Values[i], stream);
			}
		}

		/// <summary>
		/// A count of -1 leaves Values null, and 0 gives an empty array.
		/// </summary>
		public static QueryDataSet DecodeQueryDataSet(Stream stream)
		{
			QueryDataSet value = new QueryDataSet();
			value.NodeId = DecodeExpandedNodeId(stream);
			value.TypeDefinitionNode = DecodeExpandedNodeId(stream);
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.Values = new Variant[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.Values[i] = DecodeVariant(stream);
			}
			return value;
		}
		#endregion
		#region QueryFirstRequest

		/// <summary>
		/// Writes header, view, a counted array of node type descriptions, the content filter and
		/// the two UInt32 limits, in that order.
		/// </summary>
		public static void EncodeQueryFirstRequest(QueryFirstRequest obj, Stream stream)
		{
			if(obj == null)
				obj = new QueryFirstRequest();
			EncodeRequestHeader(obj.RequestHeader, stream);
			EncodeViewDescription(obj.View, stream);
			// Unlike the encoders whose array is last, this null path falls through, because the
			// filter and the limits still have to be written.
			if (obj.NodeTypes == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.NodeTypes.Length, stream);
				for (int i = 0; i < obj.NodeTypes.Length; i ++)
				{
					EncodeNodeTypeDescription(obj.NodeTypes[i], stream);
				}
			}
			EncodeContentFilter(obj.Filter, stream);
			EncodeUInt32(obj.MaxDataSetsToReturn, stream);
			EncodeUInt32(obj.MaxReferencesToReturn, stream);
		}

		/// <summary>
		/// The node-type array sits in the middle of the request, so the filter and both limits are
		/// read only after all its elements.
		/// </summary>
		public static QueryFirstRequest DecodeQueryFirstRequest(Stream stream)
		{
			QueryFirstRequest value = new QueryFirstRequest();
			value.RequestHeader = DecodeRequestHeader(stream);
			value.View = DecodeViewDescription(stream);
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.NodeTypes = new NodeTypeDescription[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.NodeTypes[i] = DecodeNodeTypeDescription(stream);
			}
			value.Filter = DecodeContentFilter(stream);
			value.MaxDataSetsToReturn = DecodeUInt32(stream);
			value.MaxReferencesToReturn = DecodeUInt32(stream);
			return value;
		}
		#endregion
		#region QueryFirstResponse

		/// <summary>
		/// Writes header, counted data sets, continuation point, counted parsing results, counted
		/// diagnostics and the filter result.
		/// </summary>
		public static void EncodeQueryFirstResponse(QueryFirstResponse obj, Stream stream)
		{
			if(obj == null)
				obj = new QueryFirstResponse();
			EncodeResponseHeader(obj.ResponseHeader, stream);
			if (obj.QueryDataSets == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.QueryDataSets.Length, stream);
				for (int i = 0; i < obj.QueryDataSets.Length; i ++)
				{
					EncodeQueryDataSet(obj.QueryDataSets[i], stream);
				}
			}
			EncodeByteString(obj.ContinuationPoint, stream);
			if (obj.ParsingResults == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.ParsingResults.Length, stream);
				for (int i = 0; i < obj.ParsingResults.Length; i ++)
				{
					EncodeParsingResult(obj.ParsingResults[i], stream);
				}
			}
			// There is no early return after -1 here, because FilterResult still has to follow the
			// diagnostic array.
			if (obj.DiagnosticInfos == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.DiagnosticInfos.Length, stream);
				for (int i = 0; i < obj.DiagnosticInfos.Length; i ++)
				{
					EncodeDiagnosticInfo(obj.DiagnosticInfos[i], stream);
				}
			}
			EncodeContentFilterResult(obj.FilterResult, stream);
		}

		/// <summary>
		/// Each data set and parsing result is itself variable-length, so no position after the
		/// first array can be known without decoding every element in turn.
		/// </summary>
		public static QueryFirstResponse DecodeQueryFirstResponse(Stream stream)
		{
			QueryFirstResponse value = new QueryFirstResponse();
			value.ResponseHeader = DecodeResponseHeader(stream);
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.QueryDataSets = new QueryDataSet[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.QueryDataSets[i] = DecodeQueryDataSet(stream);
			}
			value.ContinuationPoint = DecodeByteString(stream);
			int length0 = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length0 > -1)
			{
				value.ParsingResults = new ParsingResult[length0];
			}
			for (int i = 0; i < length0; i ++)
			{
				value.ParsingResults[i] = DecodeParsingResult(stream);
			}
			int length1 = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length1 > -1)
			{
				value.DiagnosticInfos = new DiagnosticInfo[length1];
			}
			for (int i = 0; i < length1; i ++)
			{
				value.DiagnosticInfos[i] = DecodeDiagnosticInfo(stream);
			}
			value.FilterResult = DecodeContentFilterResult(stream);
			return value;
		}
		#endregion
		#region QueryNextRequest

		/// <summary>
		/// Writes the header, the release flag and then the continuation point byte string.
		/// </summary>
		public static void EncodeQueryNextRequest(QueryNextRequest obj, Stream stream)
		{
			if(obj == null)
				obj = new QueryNextRequest();
			EncodeRequestHeader(obj.RequestHeader, stream);
			EncodeBoolean(obj.ReleaseContinuationPoint, stream);
			EncodeByteString(obj.ContinuationPoint, stream);
		}

		public static QueryNextRequest DecodeQueryNextRequest(Stream stream)
		{
			return new QueryNextRequest
			{
				RequestHeader = DecodeRequestHeader(stream),
				ReleaseContinuationPoint = DecodeBoolean(stream),
				ContinuationPoint = DecodeByteString(stream)
			};
		}
		#endregion
		#region QueryNextResponse

		/// <summary>
		/// Writes the header, the counted data sets and then the revised continuation point, which
		/// follows the last data set.
		/// </summary>
		public static void EncodeQueryNextResponse(QueryNextResponse obj, Stream stream)
		{
			if(obj == null)
				obj = new QueryNextResponse();
			EncodeResponseHeader(obj.ResponseHeader, stream);
			if (obj.QueryDataSets == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.QueryDataSets.Length, stream);
				for (int i = 0; i < obj.QueryDataSets.Length; i ++)
				{
					EncodeQueryDataSet(obj.QueryDataSets[i], stream);
				}
			}
			EncodeByteString(obj.RevisedContinuationPoint, stream);
		}

		/// <summary>
		/// Data sets are decoded with DecodeQueryDataSet, each reading its own values count, before
		/// the revised continuation point.
		/// </summary>
		public static QueryNextResponse DecodeQueryNextResponse(Stream stream)
		{
			QueryNextResponse value = new QueryNextResponse();
			value.ResponseHeader = DecodeResponseHeader(stream);
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.QueryDataSets = new QueryDataSet[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.QueryDataSets[i] = DecodeQueryDataSet(stream);
			}
			value.RevisedContinuationPoint = DecodeByteString(stream);
			return value;
		}
		#endregion
		#region Range

		/// <summary>
		/// Low is written before High, and DecodeRange reads them in that same order.
		/// </summary>
		public static void EncodeRange(Range obj, Stream stream)
		{
			if(obj == null)
				obj = new Range();
			EncodeDouble(obj.Low, stream);
			EncodeDouble(obj.High, stream);
		}

		public static Range DecodeRange(Stream stream)
		{
			return new Range
			{
				Low = DecodeDouble(stream),
				High = DecodeDouble(stream)
			};
		}
		#endregion
		#region ReadAtTimeDetails

		/// <summary>
		/// The requested-times array is the only field, so a null array produces nothing but the
		/// count -1.
		/// </summary>
		public static void EncodeReadAtTimeDetails(ReadAtTimeDetails obj, Stream stream)
		{
			if(obj == null)
				obj = new ReadAtTimeDetails();
			if (obj.ReqTimes == null)
			{
				EncodeInt32(-1, stream);
				return;
			}
			EncodeInt32(obj.ReqTimes.Length, stream);
			for (int i = 0; i < obj.ReqTimes.Length; i ++)
			{
				EncodeDateTime(obj.ReqTimes[i], stream);
			}
		}

		/// <summary>
		/// A -1 count leaves ReqTimes null; otherwise each timestamp is read with DecodeDateTime.
		/// </summary>
		public static ReadAtTimeDetails DecodeReadAtTimeDetails(Stream stream)
		{
			ReadAtTimeDetails value = new ReadAtTimeDetails();
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.ReqTimes = new DateTime[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.ReqTimes[i] = DecodeDateTime(stream);
			}
			return value;
		}
		#endregion
		#region ReadEventDetails

		/// <summary>
		/// Writes the per-node value limit, the start and end times and then the nested event
		/// filter.
		/// </summary>
		public static void EncodeReadEventDetails(ReadEventDetails obj, Stream stream)
		{
			if(obj == null)
				obj = new ReadEventDetails();
			EncodeUInt32(obj.NumValuesPerNode, stream);
			EncodeDateTime(obj.StartTime, stream);
			EncodeDateTime(obj.EndTime, stream);
			EncodeEventFilter(obj.Filter, stream);
		}

		public static ReadEventDetails DecodeReadEventDetails(Stream stream)
		{
			return new ReadEventDetails
			{
				NumValuesPerNode = DecodeUInt32(stream),
				StartTime = DecodeDateTime(stream),
				EndTime = DecodeDateTime(stream),
				Filter = DecodeEventFilter(stream)
			};
		}
		#endregion
		#region ReadProcessedDetails

		/// <summary>
		/// Writes start and end times, the resample interval, a counted array of aggregate node ids
		/// and the aggregate configuration.
		/// </summary>
		public static void EncodeReadProcessedDetails(ReadProcessedDetails obj, Stream stream)
		{
			if(obj == null)
				obj = new ReadProcessedDetails();
			EncodeDateTime(obj.StartTime, stream);
			EncodeDateTime(obj.EndTime, stream);
			EncodeDouble(obj.ResampleInterval, stream);
			// The null path must not return early, because the aggregate configuration is still
			// written after the array.
			if (obj.AggregateType == null)
			{
				EncodeInt32(-1, stream);
			}
			else
			{
				EncodeInt32(obj.AggregateType.Length, stream);
				for (int i = 0; i < obj.AggregateType.Length; i ++)
				{
					EncodeNodeId(obj.AggregateType[i], stream);
				}
			}
			EncodeAggregateConfiguration(obj.AggregateConfiguration, stream);
		}

		/// <summary>
		/// The aggregate configuration is read only after every aggregate node id has been
		/// consumed.
		/// </summary>
		public static ReadProcessedDetails DecodeReadProcessedDetails(Stream stream)
		{
			ReadProcessedDetails value = new ReadProcessedDetails();
			value.StartTime = DecodeDateTime(stream);
			value.EndTime = DecodeDateTime(stream);
			value.ResampleInterval = DecodeDouble(stream);
			int length = ValidateArrayLength(DecodeInt32(stream), stream);
			if (length > -1)
			{
				value.AggregateType = new NodeId[length];
			}
			for (int i = 0; i < length; i ++)
			{
				value.AggregateType[i] = DecodeNodeId(stream);
			}
			value.AggregateConfiguration = DecodeAggregateConfiguration(stream);
			return value;
		}
		#endregion
		#region ReadRawModifiedDetails

		/// <summary>
		/// Five fixed fields with no arrays, so the encoded layout has no count prefixes.
		/// </summary>
		public static void EncodeReadRawModifiedDetails(ReadRawModifiedDetails obj, Stream stream)
		{
			if(obj == null)
				obj = new ReadRawModifiedDetails();
			EncodeBoolean(obj.IsReadModified, stream);
			EncodeDateTime(obj.StartTime, stream);
			EncodeDateTime(obj.EndTime, stream);
			EncodeUInt32(obj.NumValuesPerNode, stream);
			EncodeBoolean(obj.ReturnBounds, stream);
		}

		/// <summary>
		/// The two booleans sit at the start and end of the record; reads follow the encoder order
		/// exactly.
		/// </summary>
		public static ReadRawModifiedDetails DecodeReadRawModifiedDetails(Stream stream)
		{
			return new ReadRawModifiedDetails
			{
				IsReadModified = DecodeBoolean(stream),
				StartTime = DecodeDateTime(stream),
				EndTime = DecodeDateTime(stream),
				NumValuesPerNode = DecodeUInt32(stream),
				ReturnBounds = DecodeBoolean(stream)
			};
		}
		#endregion
	}
}

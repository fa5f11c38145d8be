using System;

namespace Opc.Types
{
	/// <summary>
	/// Asks the server to resend one earlier notification message of a subscription, identified by
	/// its sequence number.
	/// </summary>
	public class RepublishRequest : IOpcObject, Opc.Types.IOpcRequest
	{		
		/// <summary>
		/// Fixed encoding id for this request.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.RepublishRequest_Encoding_DefaultBinary; } }
		/// <summary>
		/// Local value, not encoded.
		/// </summary>
		public uint RequestId { get; set; }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the request.
		/// </summary>
		#pragma warning disable 0109
		public new virtual RequestHeader RequestHeader { get; set; }
		#pragma warning restore 0109
		
		/// <summary>
		/// The identifier for the subscription used for the publish request.
		/// </summary>
		public virtual UInt32 SubscriptionId { get; set; }
		
		/// <summary>
		/// The sequence number or the notification message to republish.
		/// </summary>
		public virtual UInt32 RetransmitSequenceNumber { get; set; }
		
		#endregion
	}
}

using System;

namespace Opc.Types
{
	/// <summary>
	/// Request sent to change the timing and priority of an existing subscription. RequestId sits
	/// outside the binary encoded region, so it travels with the object locally but is not one of
	/// the encoded fields; BinaryEncodingId picks the wire type.
	/// </summary>
	public class ModifySubscriptionRequest : IOpcObject, Opc.Types.IOpcRequest
	{		
		/// <summary>
		/// Fixed per class; this id is what identifies the message type on the wire, so it must
		/// match the encoded field layout below.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ModifySubscriptionRequest_Encoding_DefaultBinary; } }
		/// <summary>
		/// Not part of the encoded properties; it is set per request and can be changed freely
		/// without affecting the body layout.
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
		/// The identifier for the subscription to modify.
		/// </summary>
		public virtual UInt32 SubscriptionId { get; set; }
		
		/// <summary>
		/// The requested publishing interval.
		/// </summary>
		public virtual Double RequestedPublishingInterval { get; set; }
		
		/// <summary>
		/// The requested lifetime count.
		/// </summary>
		public virtual UInt32 RequestedLifetimeCount { get; set; }
		
		/// <summary>
		/// The requested maximum keep alive count.
		/// </summary>
		public virtual UInt32 RequestedMaxKeepAliveCount { get; set; }
		
		/// <summary>
		/// The maximum number of notifications per publish request.
		/// </summary>
		public virtual UInt32 MaxNotificationsPerPublish { get; set; }
		
		/// <summary>
		/// The relative priority assigned to the subscription.
		/// </summary>
		public virtual Byte Priority { get; set; }
		
		#endregion
	}
}

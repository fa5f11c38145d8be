using System;

namespace Opc.Types
{
	/// <summary>
	/// Acknowledges receipt of one notification message, named by subscription and sequence number,
	/// so the server can drop it from its retransmit queue.
	/// </summary>
	public class SubscriptionAcknowledgement : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; SubscriptionId is encoded before SequenceNumber.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.SubscriptionAcknowledgement_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The identifier for the subscription.
		/// </summary>
		public virtual UInt32 SubscriptionId { get; set; }
		
		/// <summary>
		/// The sequence number for the notification message being acknowledged.
		/// </summary>
		public virtual UInt32 SequenceNumber { get; set; }
		
		#endregion
	}
}

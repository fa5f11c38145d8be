using System;

namespace Opc.Types
{
	/// <summary>
	/// Answer to a publish request: one notification message for one subscription, plus results for
	/// the acknowledgements that were sent. Results and DiagnosticInfos relate to those
	/// acknowledgements, not to the notifications.
	/// </summary>
	public class PublishResponse : IOpcObject, Opc.Types.IOpcResponse
	{		
		/// <summary>
		/// Fixed encoding id for publish responses.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.PublishResponse_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the response.
		/// </summary>
		#pragma warning disable 0109
		public new virtual ResponseHeader ResponseHeader { get; set; }
		#pragma warning restore 0109
		
		/// <summary>
		/// The identifier for the subscription used for the publish request.
		/// </summary>
		public virtual UInt32 SubscriptionId { get; set; }
		
		/// <summary>
		/// A list notification messages that are no longer in the subscriptions retransmission queue.
		/// </summary>
		public virtual UInt32[] AvailableSequenceNumbers { get; set; }
		
		/// <summary>
		/// If TRUE then additional NotificationMessages can be requested using the Republish service.
		/// </summary>
		public virtual Boolean MoreNotifications { get; set; }
		
		/// <summary>
		/// The notifications messages to be sent.
		/// </summary>
		public virtual NotificationMessage NotificationMessage { get; set; }
		
		/// <summary>
		/// The results for the acknowledgements.
		/// </summary>
		public virtual StatusCodes[] Results { get; set; }
		
		/// <summary>
		/// The diagnostics associated with the acknowledgements.
		/// </summary>
		public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
		
		#endregion
	}
}

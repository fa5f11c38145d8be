namespace Opc.Types
{
	/// <summary>
	/// Asks the server for notifications while acknowledging earlier ones. Each acknowledgement
	/// names a subscription and sequence number.
	/// </summary>
	public class PublishRequest : IOpcObject, Opc.Types.IOpcRequest
	{		
		/// <summary>
		/// Fixed encoding id for publish requests.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.PublishRequest_Encoding_DefaultBinary; } }
		/// <summary>
		/// Local value, not part of the encoded body.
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
		/// The list of acknowledgements for one or more subscriptions. If the list of subscriptions is too long to fit in the request the server will split the acknowledgements over multiple requests.
		/// </summary>
		public virtual SubscriptionAcknowledgement[] SubscriptionAcknowledgements { get; set; }
		
		#endregion
	}
}

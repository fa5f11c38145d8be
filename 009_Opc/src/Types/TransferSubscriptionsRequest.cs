namespace Opc.Types
{
	/// <summary>
	/// The request to transfer subscriptions to the current session.
	/// </summary>
	public class TransferSubscriptionsRequest : IOpcObject, IOpcRequest
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// When SendInitialValues is set, the first Publish response for the transferred
			// subscriptions carries current values.
			get { return NodeIds.TransferSubscriptionsRequest_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The sequence number for the request.
		/// </summary>
		public uint RequestId { get; set; }

		/// <summary>
		/// The header for the request.
		/// </summary>
		public virtual RequestHeader RequestHeader { get; set; }  

		/// <summary>
		/// The list of Subscriptions to transfer.
		/// </summary>
		public virtual uint[] SubscriptionIds { get; set; }  

		/// <summary>
		/// A flag indicating that the first Publish response should contain initial values for all monitored items.
		/// </summary>
		public virtual bool SendInitialValues { get; set; }  

	}
}

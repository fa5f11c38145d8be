namespace Opc.Types
{
	/// <summary>
	/// The request to enable or disable publishing for subscriptions.
	/// </summary>
	public class SetPublishingModeRequest : IOpcObject, IOpcRequest
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// This is a fixed encoding identifier for this request type.
			get { return NodeIds.SetPublishingModeRequest_Encoding_DefaultBinary; }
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
		/// TRUE if publishing is to be enabled.
		/// FALSE if publishing is to be disabled.
		/// </summary>
		public virtual bool PublishingEnabled { get; set; }  

		/// <summary>
		/// The list subscriptions to modify.
		/// </summary>
		public virtual uint[] SubscriptionIds { get; set; }  

	}
}

namespace Opc.Types
{
	/// <summary>
	/// The request to add or remove triggering links of a monitored item.
	/// </summary>
	public class SetTriggeringRequest : IOpcObject, IOpcRequest
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// LinksToAdd and LinksToRemove are separate lists, and their results come back in
			// separate arrays.
			get { return NodeIds.SetTriggeringRequest_Encoding_DefaultBinary; }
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
		/// The identifier for the subscription that the triggering item belongs to.
		/// </summary>
		public virtual uint SubscriptionId { get; set; }  

		/// <summary>
		/// The identifier for the triggering item used to add and/or remove triggering links.
		/// </summary>
		public virtual uint TriggeringItemId { get; set; }  

		/// <summary>
		/// The items to monitored that are to be added as triggering links.
		/// </summary>
		public virtual uint[] LinksToAdd { get; set; }  

		/// <summary>
		/// The items to monitored that are to be removed as triggering links.
		/// </summary>
		public virtual uint[] LinksToRemove { get; set; }  

	}
}

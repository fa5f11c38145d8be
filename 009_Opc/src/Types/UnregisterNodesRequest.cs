namespace Opc.Types
{
	/// <summary>
	/// The request to unregister nodes.
	/// </summary>
	public class UnregisterNodesRequest : IOpcObject, IOpcRequest
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// The nodes listed here are the ones the client has finished using.
			get { return NodeIds.UnregisterNodesRequest_Encoding_DefaultBinary; }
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
		/// The list of nodes that the client is finished using.
		/// </summary>
		public virtual NodeId[] NodesToUnregister { get; set; }  

	}
}

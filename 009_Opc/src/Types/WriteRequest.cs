namespace Opc.Types
{
	/// <summary>
	/// The request for a write operation.
	/// </summary>
	public class WriteRequest : IOpcObject, IOpcRequest
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Each entry in NodesToWrite produces one status in WriteResponse.Results.
			get { return NodeIds.WriteRequest_Encoding_DefaultBinary; }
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
		/// The list of values to write.
		/// </summary>
		public virtual WriteValue[] NodesToWrite { get; set; }  

	}
}

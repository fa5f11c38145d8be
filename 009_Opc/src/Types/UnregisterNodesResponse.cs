namespace Opc.Types
{
	/// <summary>
	/// The response to an UnregisterNodes request.
	/// </summary>
	public class UnregisterNodesResponse : IOpcObject, IOpcResponse
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// The response carries only a header, with no results for each node.
			get { return NodeIds.UnregisterNodesResponse_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The header for the response.
		/// </summary>
		public virtual ResponseHeader ResponseHeader { get; set; }  

	}
}

namespace Opc.Types
{
	/// <summary>
	/// Registered aliases for the requested nodes, in the same order as NodesToRegister.
	/// </summary>
	public class RegisterNodesResponse : IOpcObject, Opc.Types.IOpcResponse
	{		
		/// <summary>
		/// Fixed encoding id for this response.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.RegisterNodesResponse_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the response.
		/// </summary>
		#pragma warning disable 0109
		public new virtual ResponseHeader ResponseHeader { get; set; }
		#pragma warning restore 0109
		
		/// <summary>
		/// The resgistered aliases for the nodes.
		/// </summary>
		public virtual NodeId[] RegisteredNodeIds { get; set; }
		
		#endregion
	}
}

namespace Opc.Types
{
	/// <summary>
	/// Registers nodes with the server for repeated access.
	/// </summary>
	public class RegisterNodesRequest : IOpcObject, Opc.Types.IOpcRequest
	{		
		/// <summary>
		/// Fixed encoding id for this request.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.RegisterNodesRequest_Encoding_DefaultBinary; } }
		/// <summary>
		/// Local value, not encoded.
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
		/// The Nodes to register.
		/// </summary>
		public virtual NodeId[] NodesToRegister { get; set; }
		
		#endregion
	}
}

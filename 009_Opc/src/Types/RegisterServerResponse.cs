namespace Opc.Types
{
	/// <summary>
	/// Reply to a server registration; only the header is returned, so status is found there.
	/// </summary>
	public class RegisterServerResponse : IOpcObject, Opc.Types.IOpcResponse
	{		
		/// <summary>
		/// Fixed encoding id for this reply.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.RegisterServerResponse_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the response.
		/// </summary>
		#pragma warning disable 0109
		public new virtual ResponseHeader ResponseHeader { get; set; }
		#pragma warning restore 0109
		
		#endregion
	}
}

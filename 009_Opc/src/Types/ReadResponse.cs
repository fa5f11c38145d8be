namespace Opc.Types
{
	/// <summary>
	/// Values for a read request. Results follow the order of NodesToRead in the request.
	/// </summary>
	public class ReadResponse : IOpcObject, Opc.Types.IOpcResponse
	{		
		/// <summary>
		/// Fixed encoding id for read responses.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ReadResponse_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the response.
		/// </summary>
		#pragma warning disable 0109
		public new virtual ResponseHeader ResponseHeader { get; set; }
		#pragma warning restore 0109
		
		/// <summary>
		/// The attribute values for the nodes.
		/// </summary>
		public virtual DataValue[] Results { get; set; }
		
		/// <summary>
		/// A list of diagnostic information for the results.
		/// </summary>
		public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
		
		#endregion
	}
}

namespace Opc.Types
{
	/// <summary>
	/// Response returned when a whole service call fails; only the header is carried, so the status
	/// is in it.
	/// </summary>
	public class ServiceFault : IOpcObject, Opc.Types.IOpcResponse
	{		
		/// <summary>
		/// Fixed encoding id for faults.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ServiceFault_Encoding_DefaultBinary; } }
		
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

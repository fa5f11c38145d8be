namespace Opc.Types
{
	/// <summary>
	/// Carries the notification message asked for by a republish request.
	/// </summary>
	public class RepublishResponse : IOpcObject, Opc.Types.IOpcResponse
	{		
		/// <summary>
		/// Fixed encoding id for this response.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.RepublishResponse_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the response.
		/// </summary>
		#pragma warning disable 0109
		public new virtual ResponseHeader ResponseHeader { get; set; }
		#pragma warning restore 0109
		
		/// <summary>
		/// The requested notification message.
		/// </summary>
		public virtual NotificationMessage NotificationMessage { get; set; }
		
		#endregion
	}
}

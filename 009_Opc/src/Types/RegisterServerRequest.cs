namespace Opc.Types
{
	/// <summary>
	/// Registers one server with a discovery server.
	/// </summary>
	public class RegisterServerRequest : IOpcObject, Opc.Types.IOpcRequest
	{		
		/// <summary>
		/// Fixed encoding id for this request.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.RegisterServerRequest_Encoding_DefaultBinary; } }
		/// <summary>
		/// Local value outside the encoded body.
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
		/// The server to register.
		/// </summary>
		public virtual RegisteredServer Server { get; set; }
		
		#endregion
	}
}

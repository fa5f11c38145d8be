using System;

namespace Opc.Types
{
	/// <summary>
	/// Server answer to opening a secure channel, carrying the token to use for later messages. The
	/// granted token lifetime lives inside SecurityToken and may differ from what was requested.
	/// </summary>
	public class OpenSecureChannelResponse : IOpcObject, Opc.Types.IOpcResponse
	{		
		/// <summary>
		/// Fixed encoding id; ServerNonce pairs with the client nonce from the request.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.OpenSecureChannelResponse_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the response.
		/// </summary>
		#pragma warning disable 0109
		public new virtual ResponseHeader ResponseHeader { get; set; }
		#pragma warning restore 0109
		
		/// <summary>
		/// The version of the protocol.
		/// </summary>
		public virtual UInt32 ServerProtocolVersion { get; set; }
		
		/// <summary>
		/// The token that should be used to secure future messages.
		/// </summary>
		public virtual ChannelSecurityToken SecurityToken { get; set; }
		
		/// <summary>
		/// The server generated nonce.
		/// </summary>
		public virtual ByteString ServerNonce { get; set; }
		
		#endregion
	}
}

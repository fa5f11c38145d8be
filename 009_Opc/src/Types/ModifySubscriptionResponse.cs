using System;

namespace Opc.Types
{
	/// <summary>
	/// Response to a modify subscription request, carrying the values the server actually applied.
	/// These revised values may differ from the requested ones, so callers should use them rather
	/// than what they asked for.
	/// </summary>
	public class ModifySubscriptionResponse : IOpcObject, Opc.Types.IOpcResponse
	{		
		/// <summary>
		/// Ties this class to its binary layout; changing it without changing the properties breaks
		/// decoding.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ModifySubscriptionResponse_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the response.
		/// </summary>
		#pragma warning disable 0109
		public new virtual ResponseHeader ResponseHeader { get; set; }
		#pragma warning restore 0109
		
		/// <summary>
		/// The actual publishing interval that the server will use.
		/// </summary>
		public virtual Double RevisedPublishingInterval { get; set; }
		
		/// <summary>
		/// The actual lifetime count that the server will use.
		/// </summary>
		public virtual UInt32 RevisedLifetimeCount { get; set; }
		
		/// <summary>
		/// The actual max keep alive count that the server will use.
		/// </summary>
		public virtual UInt32 RevisedMaxKeepAliveCount { get; set; }
		
		#endregion
	}
}

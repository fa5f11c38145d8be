using System;

namespace Opc.Types
{
	/// <summary>
	/// Continues or cancels a query. With ReleaseContinuationPoint true the point is released
	/// instead of used.
	/// </summary>
	public class QueryNextRequest : IOpcObject, Opc.Types.IOpcRequest
	{		
		/// <summary>
		/// Fixed encoding id for follow-up query requests.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.QueryNextRequest_Encoding_DefaultBinary; } }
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
		/// If True then the continuationPoint should not be used and is released.
		/// </summary>
		public virtual Boolean ReleaseContinuationPoint { get; set; }
		
		/// <summary>
		/// An identifier that indicates where the next unreturned QueryDataSets.
		/// </summary>
		public virtual ByteString ContinuationPoint { get; set; }
		
		#endregion
	}
}

using System;

namespace Opc.Types
{
	/// <summary>
	/// Starts a query over a view. Results beyond the two limits come back through a continuation
	/// point and QueryNextRequest.
	/// </summary>
	public class QueryFirstRequest : IOpcObject, Opc.Types.IOpcRequest
	{		
		/// <summary>
		/// Fixed encoding id for the first query request.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.QueryFirstRequest_Encoding_DefaultBinary; } }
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
		/// A view to filter the results.
		/// </summary>
		public virtual ViewDescription View { get; set; }
		
		/// <summary>
		/// The types of nodes to be extracted.
		/// </summary>
		public virtual NodeTypeDescription[] NodeTypes { get; set; }
		
		/// <summary>
		/// Restrictions to apply to the extracts.
		/// </summary>
		public virtual ContentFilter Filter { get; set; }
		
		/// <summary>
		/// The maximum number of QueryDataSets to return in the response.
		/// </summary>
		public virtual UInt32 MaxDataSetsToReturn { get; set; }
		
		/// <summary>
		/// The maximum number of references to return in the response.
		/// </summary>
		public virtual UInt32 MaxReferencesToReturn { get; set; }
		
		#endregion
	}
}

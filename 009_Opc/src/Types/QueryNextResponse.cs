namespace Opc.Types
{
	/// <summary>
	/// Next page of query results. A returned RevisedContinuationPoint replaces the previous one
	/// for the next call.
	/// </summary>
	public class QueryNextResponse : IOpcObject, Opc.Types.IOpcResponse
	{		
		/// <summary>
		/// Fixed encoding id for follow-up query responses.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.QueryNextResponse_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the response.
		/// </summary>
		#pragma warning disable 0109
		public new virtual ResponseHeader ResponseHeader { get; set; }
		#pragma warning restore 0109
		
		/// <summary>
		/// The QueryDataSets that meet the query.
		/// </summary>
		public virtual QueryDataSet[] QueryDataSets { get; set; }
		
		/// <summary>
		/// An identifier that indicates where the next unreturned QueryDataSet.
		/// </summary>
		public virtual ByteString RevisedContinuationPoint { get; set; }
		
		#endregion
	}
}

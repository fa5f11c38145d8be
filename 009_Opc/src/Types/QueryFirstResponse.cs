namespace Opc.Types
{
	/// <summary>
	/// First page of query results. When ContinuationPoint is set, more data sets remain and can be
	/// fetched with QueryNextRequest.
	/// </summary>
	public class QueryFirstResponse : IOpcObject, Opc.Types.IOpcResponse
	{		
		/// <summary>
		/// Fixed encoding id; ParsingResults relate to the requested NodeTypes.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.QueryFirstResponse_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The header that contains additional information for the response.
		/// </summary>
		#pragma warning disable 0109
		public new virtual ResponseHeader ResponseHeader { get; set; }
		#pragma warning restore 0109
		
		/// <summary>
		/// The QueryDataSets that meet the view and filter criteria.
		/// </summary>
		public virtual QueryDataSet[] QueryDataSets { get; set; }
		
		/// <summary>
		/// An identifier that indicates where the next unreturned QueryDataSet.
		/// </summary>
		public virtual ByteString ContinuationPoint { get; set; }
		
		/// <summary>
		/// An array of query results for the specified NodeTypes.
		/// </summary>
		public virtual ParsingResult[] ParsingResults { get; set; }
		
		/// <summary>
		/// An array of values containing the operation level of the diagnostics of the specified NodeTypes.
		/// </summary>
		public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
		
		/// <summary>
		/// Contains the result of the filter passed in the request.
		/// </summary>
		public virtual ContentFilterResult FilterResult { get; set; }
		
		#endregion
	}
}

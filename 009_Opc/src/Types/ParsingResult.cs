namespace Opc.Types
{
	/// <summary>
	/// Result of parsing one node type in a query. DataStatusCodes and DataDiagnosticInfos relate
	/// to the values returned in the query data sets.
	/// </summary>
	public class ParsingResult : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; the two arrays follow the single status code on the wire.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ParsingResult_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The status code which indicates any errors that occurred during parsing The possible errors are:Bad_NodeIdUnknownBad_AttributeIdInvalidBad_IndexRangeInvalid
		/// </summary>
		public virtual StatusCodes StatusCode { get; set; }
		
		/// <summary>
		/// The status codes each data value returned in the QueryDataSet.
		/// </summary>
		public virtual StatusCodes[] DataStatusCodes { get; set; }
		
		/// <summary>
		/// The diagnostic information for data values returned in the QueryDataSet.
		/// </summary>
		public virtual DiagnosticInfo[] DataDiagnosticInfos { get; set; }
		
		#endregion
	}
}

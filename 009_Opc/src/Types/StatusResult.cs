namespace Opc.Types
{
	/// <summary>
	/// Pairs a status code with its diagnostic information for one operation.
	/// </summary>
	public class StatusResult : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; the diagnostic info may be null.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.StatusResult_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The status code for the operation.
		/// </summary>
		public virtual StatusCodes StatusCode { get; set; }
		
		/// <summary>
		/// The diagnostic information associated with the status code.
		/// </summary>
		public virtual DiagnosticInfo DiagnosticInfo { get; set; }
		
		#endregion
	}
}

using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// The response to a write operation.
	/// </summary>
	public class WriteResponse : IOpcObject, IOpcResponse
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Results line up by index with NodesToWrite in the request.
			get { return NodeIds.WriteResponse_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The header for the response.
		/// </summary>
		public virtual ResponseHeader ResponseHeader { get; set; }  

		/// <summary>
		/// The result for the value with the corresponding index in the request.
		/// </summary>
		public virtual StatusCodes[] Results { get; set; }  

		/// <summary>
		/// List of diagnostics for the operations.
		/// </summary>
		public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }  

	}
}

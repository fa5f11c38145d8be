using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// The response to a SetTriggering request.
	/// </summary>
	public class SetTriggeringResponse : IOpcObject, IOpcResponse
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// AddResults pair with LinksToAdd, and RemoveResults pair with LinksToRemove, each by
			// index.
			get { return NodeIds.SetTriggeringResponse_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The header for the response.
		/// </summary>
		public virtual ResponseHeader ResponseHeader { get; set; }  

		/// <summary>
		/// The result for the items to monitored that were added as triggering links.
		/// </summary>
		public virtual StatusCodes[] AddResults { get; set; }  

		/// <summary>
		/// List of diagnostics for the items to monitored that were added as triggering links.
		/// </summary>
		public virtual DiagnosticInfo[] AddDiagnosticInfos { get; set; }  

		/// <summary>
		/// The result for the items to monitored that were removed as triggering links.
		/// </summary>
		public virtual StatusCodes[] RemoveResults { get; set; }  

		/// <summary>
		/// List of diagnostics for the items to monitored that were removed as triggering links.
		/// </summary>
		public virtual DiagnosticInfo[] RemoveDiagnosticInfos { get; set; }  

	}
}

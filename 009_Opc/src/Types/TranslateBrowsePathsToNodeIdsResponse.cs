using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// The response to a TranslateBrowsePathsToNodeIds request.
	/// </summary>
	public class TranslateBrowsePathsToNodeIdsResponse : IOpcObject, IOpcResponse
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Results are paired by index with BrowsePaths in the request.
			get { return NodeIds.TranslateBrowsePathsToNodeIdsResponse_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The header for the response.
		/// </summary>
		public virtual ResponseHeader ResponseHeader { get; set; }  

		/// <summary>
		/// A list of NodeIds for the specified browse paths.
		/// </summary>
		public virtual BrowsePathResult[] Results { get; set; }  

		/// <summary>
		/// List of diagnostics for the browse path.
		/// </summary>
		public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }  

	}
}

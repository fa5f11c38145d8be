using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// The request to translate browse paths to node ids.
	/// </summary>
	public class TranslateBrowsePathsToNodeIdsRequest : IOpcObject, IOpcRequest
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Each entry in BrowsePaths yields one BrowsePathResult in the response.
			get { return NodeIds.TranslateBrowsePathsToNodeIdsRequest_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The sequence number for the request.
		/// </summary>
		public uint RequestId { get; set; }

		/// <summary>
		/// The header for the request.
		/// </summary>
		public virtual RequestHeader RequestHeader { get; set; }  

		/// <summary>
		/// List of browse paths for which NodeIds are to be provided.
		/// </summary>
		public virtual BrowsePath[] BrowsePaths { get; set; }  

	}
}

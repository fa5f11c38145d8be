using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// The response to a SetPublishingMode request.
	/// </summary>
	public class SetPublishingModeResponse : IOpcObject, IOpcResponse
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Results line up by index with SubscriptionIds in the request.
			get { return NodeIds.SetPublishingModeResponse_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The header for the response.
		/// </summary>
		public virtual ResponseHeader ResponseHeader { get; set; }  

		/// <summary>
		/// The result for the subscription with the corresponding index in the request.
		/// </summary>
		public virtual StatusCodes[] Results { get; set; }  

		/// <summary>
		/// List of diagnostics for the subscriptions.
		/// </summary>
		public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }  

	}
}

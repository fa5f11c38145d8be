using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// The response to a TransferSubscriptions request.
	/// </summary>
	public class TransferSubscriptionsResponse : IOpcObject, IOpcResponse
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Results are paired by index with SubscriptionIds in the request.
			get { return NodeIds.TransferSubscriptionsResponse_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The header for the response.
		/// </summary>
		public virtual ResponseHeader ResponseHeader { get; set; }  

		/// <summary>
		/// The results for the TransferSubscriptions operation.
		/// </summary>
		public virtual TransferResult[] Results { get; set; }  

		/// <summary>
		/// List of diagnostics for the subscriptions.
		/// </summary>
		public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }  

	}
}

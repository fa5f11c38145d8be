using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// The response to a SetMonitoringMode request.
	/// </summary>
	public class SetMonitoringModeResponse : IOpcObject, IOpcResponse
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Results and DiagnosticInfos are indexed in step with MonitoredItemIds in the
			// request.
			get { return NodeIds.SetMonitoringModeResponse_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The header for the response.
		/// </summary>
		public virtual ResponseHeader ResponseHeader { get; set; }  

		/// <summary>
		/// The result for the monitored item with the corresponding index in the request.
		/// </summary>
		public virtual StatusCodes[] Results { get; set; }  

		/// <summary>
		/// List of diagnostics for the monitored items.
		/// </summary>
		public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }  

	}
}

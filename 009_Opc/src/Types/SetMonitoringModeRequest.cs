namespace Opc.Types
{
	/// <summary>
	/// The request to set the monitoring mode of monitored items.
	/// </summary>
	public class SetMonitoringModeRequest : IOpcObject, IOpcRequest
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// This is a fixed encoding identifier for this request type.
			get { return NodeIds.SetMonitoringModeRequest_Encoding_DefaultBinary; }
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
		/// The identifier for the subscription that the monitored items belong to.
		/// </summary>
		public virtual uint SubscriptionId { get; set; }  

		/// <summary>
		/// The monitoring mode to set for the monitored items.
		/// </summary>
		public virtual MonitoringMode MonitoringMode { get; set; }  

		/// <summary>
		/// The list monitored items for which monitoring is to be enabled, disabled or reporting enabled.
		/// </summary>
		public virtual uint[] MonitoredItemIds { get; set; }  

	}
}

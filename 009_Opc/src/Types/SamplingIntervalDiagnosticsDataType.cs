using System;

namespace Opc.Types
{
	/// <summary>
	/// Diagnostics for one sampling interval: its length and monitored item counts.
	/// </summary>
	public class SamplingIntervalDiagnosticsDataType : IOpcObject
	{		
		public NodeIds BinaryEncodingId { get { return NodeIds.SamplingIntervalDiagnosticsDataType_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The sampling interval.
		/// </summary>
		public virtual Double SamplingInterval { get; set; }
		
		/// <summary>
		/// The monitored item count of the last execution of the sampling interval.
		/// </summary>
		public virtual UInt32 MonitoredItemCount { get; set; }
		
		/// <summary>
		/// The max monitored item count of the last execution of the sampling interval.
		/// </summary>
		public virtual UInt32 MaxMonitoredItemCount { get; set; }
		
		/// <summary>
		/// The disabled monitored item count of the last execution of the sampling interval.
		/// </summary>
		public virtual UInt32 DisabledMonitoredItemCount { get; set; }
		
		#endregion
	}
}

using System;

namespace Opc.Types
{
	/// <summary>
	/// History read of aggregated data over a time span, resampled at ResampleInterval.
	/// </summary>
	public class ReadProcessedDetails : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; AggregateConfiguration, when set, overrides the stored configuration.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ReadProcessedDetails_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The start time for the data to return.
		/// </summary>
		public virtual DateTime StartTime { get; set; }
		
		/// <summary>
		/// The end time for data to return.
		/// </summary>
		public virtual DateTime EndTime { get; set; }
		
		/// <summary>
		/// The time span to apply when resampling raw data.
		/// </summary>
		public virtual Double ResampleInterval { get; set; }
		
		/// <summary>
		/// The aggregation function to applied.
		/// </summary>
		public virtual NodeId[] AggregateType { get; set; }
		
		/// <summary>
		/// The aggregation configuration that overrides the information stored in HA configuration.
		/// </summary>
		public virtual AggregateConfiguration AggregateConfiguration { get; set; }
		
		#endregion
	}
}

using System;

namespace Opc.Types
{
	/// <summary>
	/// History read of events between two times, filtered and limited per node.
	/// </summary>
	public class ReadEventDetails : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id. NumValuesPerNode is uint here while the similar field elsewhere is
		/// UInt32; both are the same type.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ReadEventDetails_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The maximum number of events per node to return.
		/// </summary>
		public virtual uint NumValuesPerNode { get; set; }
		
		/// <summary>
		/// The start time for the data to return.
		/// </summary>
		public virtual DateTime StartTime { get; set; }
		
		/// <summary>
		/// The end time for data to return.
		/// </summary>
		public virtual DateTime EndTime { get; set; }
		
		/// <summary>
		/// The filter to apply.
		/// </summary>
		public virtual EventFilter Filter { get; set; }
		
		#endregion
	}
}

using System;

namespace Opc.Types
{
	/// <summary>
	/// History read of raw or modified values between two times. IsReadModified selects which kind,
	/// and ReturnBounds adds the values just outside the range.
	/// </summary>
	public class ReadRawModifiedDetails : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id for this detail type.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ReadRawModifiedDetails_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// If True then the modified values are read.
		/// </summary>
		public virtual Boolean IsReadModified { get; set; }
		
		/// <summary>
		/// The start time for the data to return.
		/// </summary>
		public virtual DateTime StartTime { get; set; }
		
		/// <summary>
		/// The end time for data to return.
		/// </summary>
		public virtual DateTime EndTime { get; set; }
		
		/// <summary>
		/// The maximum number of values per node to return.
		/// </summary>
		public virtual UInt32 NumValuesPerNode { get; set; }
		
		/// <summary>
		/// If True the bounding values before and after the start and end times are returned.
		/// </summary>
		public virtual Boolean ReturnBounds { get; set; }
		
		#endregion
	}
}

using System;

namespace Opc.Types
{
	/// <summary>
	/// History read that asks for values at specific times.
	/// </summary>
	public class ReadAtTimeDetails : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; the timestamps are encoded in array order.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ReadAtTimeDetails_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The timestamps for each value.
		/// </summary>
		public virtual DateTime[] ReqTimes { get; set; }
		
		#endregion
	}
}

using System;

namespace Opc.Types
{
	/// <summary>
	/// A numeric range given by its low and high ends; nothing here checks that Low is at most
	/// High.
	/// </summary>
	public class Range : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; Low is encoded before High.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.Range_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The low value for the range.
		/// </summary>
		public virtual Double Low { get; set; }
		
		/// <summary>
		/// The high value for the range.
		/// </summary>
		public virtual Double High { get; set; }
		
		#endregion
	}
}

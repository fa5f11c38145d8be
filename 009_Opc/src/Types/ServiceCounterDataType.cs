using System;

namespace Opc.Types
{
	/// <summary>
	/// Call counts for one service: total invocations and how many ended in error.
	/// </summary>
	public class ServiceCounterDataType : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id for this counter pair.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ServiceCounterDataType_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The total number of times the service has been invoked.
		/// </summary>
		public virtual UInt32 TotalCount { get; set; }
		
		/// <summary>
		/// The total number of times the service has completed with an error.
		/// </summary>
		public virtual UInt32 ErrorCount { get; set; }
		
		#endregion
	}
}

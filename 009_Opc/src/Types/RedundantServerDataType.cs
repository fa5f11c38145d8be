using System;

namespace Opc.Types
{
	/// <summary>
	/// Status of one redundant server: its id, service level and state.
	/// </summary>
	public class RedundantServerDataType : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id for this record.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.RedundantServerDataType_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The identifier for a redundant server.
		/// </summary>
		public virtual String ServerId { get; set; }
		
		/// <summary>
		/// The service level provided by a redundant server.
		/// </summary>
		public virtual Byte ServiceLevel { get; set; }
		
		/// <summary>
		/// The status of a redundant server.
		/// </summary>
		public virtual ServerState ServerState { get; set; }
		
		#endregion
	}
}

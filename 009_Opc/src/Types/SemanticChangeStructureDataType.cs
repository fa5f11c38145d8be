using System;

namespace Opc.Types
{
	/// <summary>
	/// Names a model instance and its type that underwent a semantic change.
	/// </summary>
	public class SemanticChangeStructureDataType : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; Affected is encoded before AffectedType.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.SemanticChangeStructureDataType_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The NodeId of an instance of the model that changes.
		/// </summary>
		public virtual NodeId Affected { get; set; }
		
		/// <summary>
		/// The NodeId of the Type NodeId that the event originated from.
		/// </summary>
		public virtual NodeId AffectedType { get; set; }
		
		#endregion
	}
}

using System;

namespace Opc.Types
{
	/// <summary>
	/// One reference between a source node and a set of targets of the same reference type and
	/// direction.
	/// </summary>
	public class NodeReference : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; the target array may be null or empty and readers need to handle
		/// both.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.NodeReference_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The node identifier for the source node.
		/// </summary>
		public virtual NodeId NodeId { get; set; }
		
		/// <summary>
		/// The identifier for the reference type.
		/// </summary>
		public virtual NodeId ReferenceTypeId { get; set; }
		
		/// <summary>
		/// If True the reference identifiers hierarchical relationship to the source node.
		/// </summary>
		public virtual Boolean IsForward { get; set; }
		
		/// <summary>
		/// The target nodes.
		/// </summary>
		public virtual NodeId[] ReferencedNodeIds { get; set; }
		
		#endregion
	}
}

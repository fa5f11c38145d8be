using System;

namespace Opc.Types
{
	/// <summary>
	/// One node type a query should match, plus what data to return for each match.
	/// </summary>
	public class NodeTypeDescription : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; DataToReturn entries are encoded in array order.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.NodeTypeDescription_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The type definition node for the types of nodes that beIe to be returned.
		/// </summary>
		public virtual ExpandedNodeId TypeDefinitionNode { get; set; }
		
		/// <summary>
		/// If True then subtypes are included.
		/// </summary>
		public virtual Boolean IncludeSubTypes { get; set; }
		
		/// <summary>
		/// Specifies how to select the data from the node.
		/// </summary>
		public virtual QueryDataDescription[] DataToReturn { get; set; }
		
		#endregion
	}
}

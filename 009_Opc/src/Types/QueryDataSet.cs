namespace Opc.Types
{
	/// <summary>
	/// One node matched by a query, with its type and the returned values.
	/// </summary>
	public class QueryDataSet : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; node ids here are expanded.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.QueryDataSet_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The node identifier.
		/// </summary>
		public virtual ExpandedNodeId NodeId { get; set; }
		
		/// <summary>
		/// The node identifier for the type definition that describes the node.
		/// </summary>
		public virtual ExpandedNodeId TypeDefinitionNode { get; set; }
		
		/// <summary>
		/// The values.
		/// </summary>
		public virtual Variant[] Values { get; set; }
		
		#endregion
	}
}

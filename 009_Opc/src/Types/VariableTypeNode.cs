using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// A class representing a variable type node.
	/// </summary>
	public class VariableTypeNode : IOpcObject, INode, IValueNode
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// The IList properties start out null and must be assigned before use.
			get { return NodeIds.VariableTypeNode_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The unique identifier for the node within the server.
		/// </summary>
		public virtual NodeId NodeId { get; set; }  

		/// <summary>
		/// The node class.
		/// </summary>
		public virtual NodeClass NodeClass { get; set; }  

		/// <summary>
		/// The unqualified name for the node.
		/// </summary>
		public virtual QualifiedName BrowseName { get; set; }  

		/// <summary>
		/// The display name for the node.
		/// </summary>
		public virtual LocalizedText DisplayName { get; set; }  

		/// <summary>
		/// The description for the node.
		/// </summary>
		public virtual LocalizedText Description { get; set; }  

		/// <summary>
		/// The write mask for the node.
		/// </summary>
		public virtual uint WriteMask { get; set; }  

		/// <summary>
		/// The user's access rights for the node.
		/// </summary>
		public virtual uint UserWriteMask { get; set; }  

		/// <summary>
		/// The roles that users may assume when accessing Nodes.
		/// </summary>
		public virtual IList<RolePermissionType> RolePermissions { get; set; }  

		/// <summary>
		/// The roles that the session has when accessing Nodes.
		/// </summary>
		public virtual IList<RolePermissionType> UserRolePermissions { get; set; }  

		/// <summary>
		/// Restrictions that apply to client access of the Node.
		/// </summary>
		public virtual ushort AccessRestrictions { get; set; }  

		/// <summary>
		/// The references from the node.
		/// </summary>
		public virtual IList<ReferenceNode> References { get; set; }  

		/// <summary>
		/// The value for the node.
		/// </summary>
		public virtual Variant Value { get; set; }  

		/// <summary>
		/// The data type for the node.
		/// </summary>
		public virtual NodeId DataType { get; set; }  

		/// <summary>
		/// The value rank for the node.
		/// </summary>
		public virtual int ValueRank { get; set; }  

		/// <summary>
		/// The array dimensions for the node.
		/// </summary>
		public virtual uint[] ArrayDimensions { get; set; }  

		/// <summary>
		/// Whether the type can be subtyped.
		/// </summary>
		public virtual bool IsAbstract { get; set; }  

	}
}

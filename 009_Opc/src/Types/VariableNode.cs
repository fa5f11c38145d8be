using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// A class representing a variable node.
	/// </summary>
	public class VariableNode : IOpcObject, INode, IValueNode
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// AccessLevel is a byte, and AccessLevelEx carries the wider uint form of the access
			// level. The RolePermissions and References lists are null until they are assigned.
			get { return NodeIds.VariableNode_Encoding_DefaultBinary; }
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
		/// The access level for the node.
		/// </summary>
		public virtual byte AccessLevel { get; set; }  

		/// <summary>
		/// The user access level for the node.
		/// </summary>
		public virtual byte UserAccessLevel { get; set; }  

		/// <summary>
		/// The minimum sampling for the node.
		/// </summary>
		public virtual double MinimumSamplingInterval { get; set; }  

		/// <summary>
		/// Whether the value for the node is stored in an historical database.
		/// </summary>
		public virtual bool Historizing { get; set; }  

		/// <summary>
		/// The access level for the node.
		/// </summary>
		public virtual uint AccessLevelEx { get; set; }  

	}
}

using System;
using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// Base shape shared by the node classes in this file set. The same first eleven properties
	/// repeat in ObjectNode, ObjectTypeNode and ReferenceTypeNode, so a change to one list usually
	/// has to be mirrored in the others to keep the INode shape consistent. The lists are
	/// interfaces, so null and empty are distinct states a reader must handle.
	/// </summary>
	public class Node : IOpcObject, Opc.Types.INode
	{		
		/// <summary>
		/// Encoding id for the plain node; each node subclass returns its own id instead.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.Node_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The unique identifier for the node.
		/// </summary>
		public virtual NodeId NodeId { get; set; }
		
		/// <summary>
		/// The node class for the node.
		/// </summary>
		public virtual NodeClass NodeClass { get; set; }
		
		/// <summary>
		/// The browse name for the node.
		/// </summary>
		public virtual QualifiedName BrowseName { get; set; }
		
		/// <summary>
		/// The localized name that can be displayed in a user interface.
		/// </summary>
		public virtual LocalizedText DisplayName { get; set; }
		
		/// <summary>
		/// The localized description for the node.
		/// </summary>
		public virtual LocalizedText Description { get; set; }
		
		/// <summary>
		/// A mask that indicates which properties the server allows the client to overwrite.
		/// </summary>
		public virtual UInt32 WriteMask { get; set; }
		
		/// <summary>
		/// The set of permissions that the current user that can access the node.
		/// </summary>
		public virtual UInt32 UserWriteMask { get; set; }
		
		/// <summary>
		/// Any unknown permissions granted to roles on the node.
		/// </summary>
		public virtual IList<RolePermissionType> RolePermissions { get; set; }
		
		/// <summary>
		/// Any unknown permissions granted to the current user on the node.
		/// </summary>
		public virtual IList<RolePermissionType> UserRolePermissions { get; set; }
		
		/// <summary>
		/// Additional restrictions to apply when accessing the node.
		/// </summary>
		public virtual UInt16 AccessRestrictions { get; set; }
		
		/// <summary>
		/// A list of references from the node to other nodes in the address space.
		/// </summary>
		public virtual IList<ReferenceNode> References { get; set; }
		
		#endregion
	}
}

using System;
using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// Object node: the shared node properties plus EventNotifier, a byte of flags. Its property
	/// list repeats Node's, so shared fields must be changed in both places to keep the INode shape
	/// consistent. RolePermissions, UserRolePermissions and References are interfaces; null and
	/// empty differ.
	/// </summary>
	public class ObjectNode : IOpcObject, Opc.Types.INode
	{		
		/// <summary>
		/// Own encoding id; the extra trailing EventNotifier field is part of this layout.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ObjectNode_Encoding_DefaultBinary; } }
		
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
		
		/// <summary>
		/// If TRUE the instance has historical events.
		/// </summary>
		public virtual Byte EventNotifier { get; set; }
		
		#endregion
	}
}

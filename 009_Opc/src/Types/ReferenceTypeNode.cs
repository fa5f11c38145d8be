using System;
using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// Reference type node: the shared node properties plus IsAbstract, Symmetric and InverseName.
	/// The shared properties repeat Node's list and must be kept in step with the other node
	/// classes. The list properties are interfaces, so null and empty are different states for
	/// readers. InverseName is the name of the reference read backwards, alongside the Symmetric
	/// flag.
	/// </summary>
	public class ReferenceTypeNode : IOpcObject, Opc.Types.INode
	{		
		/// <summary>
		/// Own encoding id; the three type-specific fields come last in the layout.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ReferenceTypeNode_Encoding_DefaultBinary; } }
		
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
		/// If True the type is abstract and cannot be instantiated.
		/// </summary>
		public virtual Boolean IsAbstract { get; set; }
		
		/// <summary>
		/// If True the reference is symmetric.
		/// </summary>
		public virtual Boolean Symmetric { get; set; }
		
		/// <summary>
		/// The inverse of the reference type.
		/// </summary>
		public virtual LocalizedText InverseName { get; set; }
		
		#endregion
	}
}

using System.Collections.Generic;

namespace Opc.Types
{
	/// <summary>
	/// A class representing a view node.
	/// </summary>
	public class ViewNode : IOpcObject, INode
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// RolePermissions, UserRolePermissions and References start out null.
			get { return NodeIds.ViewNode_Encoding_DefaultBinary; }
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
		/// Whether the view contains no loops.
		/// </summary>
		public virtual bool ContainsNoLoops { get; set; }  

		/// <summary>
		/// Indicates whether the node subscribe to events on the underlying node.
		/// </summary>
		public virtual byte EventNotifier { get; set; }  

	}
}

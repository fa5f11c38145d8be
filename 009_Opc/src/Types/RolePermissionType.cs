namespace Opc.Types
{
	/// <summary>
	/// Pairs a role with the permissions it holds on a node; used in the role permission lists of
	/// the node classes.
	/// </summary>
	public class RolePermissionType : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id for this structure, read when it is serialized inside a node.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.RolePermissionType_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The id for the role.
		/// </summary>
		public virtual NodeId RoleId { get; set; }
		
		/// <summary>
		/// The permissions that the role has on the node.
		/// </summary>
		public virtual PermissionType Permissions { get; set; }
		
		#endregion
	}
}

using System;

namespace Opc.Types
{
	/// <summary>
	/// Attribute set used when adding a node. SpecifiedAttributes says which of the other fields
	/// carry meaning, so a value set without its mask bit may be ignored.
	/// </summary>
	public class NodeAttributes : IOpcObject, Opc.Types.INodeAttributes
	{		
		/// <summary>
		/// Fixed encoding id for this attribute set; each subtype below returns its own.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.NodeAttributes_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// A mask that indicates which attrbibutes are defined for the node.
		/// </summary>
		public virtual NodeAttributesMask SpecifiedAttributes { get; set; }
		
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
		
		#endregion
	}
}

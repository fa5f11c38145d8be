using System;

namespace Opc.Types
{
	/// <summary>
	/// Attribute set for adding a reference type node: the NodeAttributes fields plus IsAbstract,
	/// Symmetric and InverseName. InverseName gives the name read in the reverse direction, which
	/// is why it pairs with Symmetric. Fields count only when flagged in SpecifiedAttributes.
	/// </summary>
	public class ReferenceTypeAttributes : IOpcObject, Opc.Types.INodeAttributes
	{		
		/// <summary>
		/// Own encoding id, matching the layout with the three extra trailing fields.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ReferenceTypeAttributes_Encoding_DefaultBinary; } }
		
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

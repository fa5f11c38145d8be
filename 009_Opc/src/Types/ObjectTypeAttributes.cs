using System;

namespace Opc.Types
{
	/// <summary>
	/// Attribute set for adding an object type node: the NodeAttributes fields plus IsAbstract.
	/// Fields take effect only when their bit is set in SpecifiedAttributes. The first five
	/// properties mirror NodeAttributes and should be kept in the same order.
	/// </summary>
	public class ObjectTypeAttributes : IOpcObject, Opc.Types.INodeAttributes
	{		
		/// <summary>
		/// Own encoding id, matching the layout that ends with IsAbstract.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ObjectTypeAttributes_Encoding_DefaultBinary; } }
		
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
		
		#endregion
	}
}

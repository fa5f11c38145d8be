using System;

namespace Opc.Types
{
	/// <summary>
	/// Attribute set for adding an object node: the NodeAttributes fields plus EventNotifier.
	/// EventNotifier is a byte of flags rather than a boolean despite its description. The mask in
	/// SpecifiedAttributes decides which fields count.
	/// </summary>
	public class ObjectAttributes : IOpcObject, Opc.Types.INodeAttributes
	{		
		/// <summary>
		/// Encoding id differs from NodeAttributes, so the extra field is expected on the wire.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ObjectAttributes_Encoding_DefaultBinary; } }
		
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
		/// If TRUE the instance has historical events.
		/// </summary>
		public virtual Byte EventNotifier { get; set; }
		
		#endregion
	}
}

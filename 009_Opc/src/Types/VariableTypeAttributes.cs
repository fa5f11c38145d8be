namespace Opc.Types
{
	/// <summary>
	/// A class that describes the attributes for a variable type node.
	/// </summary>
	public class VariableTypeAttributes : IOpcObject, INodeAttributes
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Only the attributes flagged in SpecifiedAttributes apply.
			get { return NodeIds.VariableTypeAttributes_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// Indicates which attributes are to be used (set or modified).
		/// </summary>
		public virtual NodeAttributesMask SpecifiedAttributes { get; set; }  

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
		/// Whether the type can be subtyped.
		/// </summary>
		public virtual bool IsAbstract { get; set; }  

	}
}

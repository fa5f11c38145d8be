namespace Opc.Types
{
	/// <summary>
	/// A class that describes the attributes for a variable node.
	/// </summary>
	public class VariableAttributes : IOpcObject, INodeAttributes
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Only the attributes flagged in SpecifiedAttributes are meant to be used. The other
			// fields hold their defaults.
			get { return NodeIds.VariableAttributes_Encoding_DefaultBinary; }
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
		/// The access level for the node.
		/// </summary>
		public virtual byte AccessLevel { get; set; }  

		/// <summary>
		/// The user access level for the node.
		/// </summary>
		public virtual byte UserAccessLevel { get; set; }  

		/// <summary>
		/// The minimum sampling for the node.
		/// </summary>
		public virtual double MinimumSamplingInterval { get; set; }  

		/// <summary>
		/// Whether the value for the node is stored in an historical database.
		/// </summary>
		public virtual bool Historizing { get; set; }  

	}
}

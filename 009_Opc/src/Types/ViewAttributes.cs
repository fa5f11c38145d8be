namespace Opc.Types
{
	/// <summary>
	/// A class that describes the attributes for a view node.
	/// </summary>
	public class ViewAttributes : IOpcObject, INodeAttributes
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Only the attributes flagged in SpecifiedAttributes apply.
			get { return NodeIds.ViewAttributes_Encoding_DefaultBinary; }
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
		/// Whether the view contains no loops.
		/// </summary>
		public virtual bool ContainsNoLoops { get; set; }  

		/// <summary>
		/// Indicates whether the node subscribe to events on the underlying node.
		/// </summary>
		public virtual byte EventNotifier { get; set; }  

	}
}

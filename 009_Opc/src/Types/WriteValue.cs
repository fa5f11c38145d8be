namespace Opc.Types
{
	/// <summary>
	/// A value in a write operation.
	/// </summary>
	public class WriteValue : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// IndexRange restricts the write to part of an array value.
			get { return NodeIds.WriteValue_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The unique identifier for the node within the server.
		/// </summary>
		public virtual NodeId NodeId { get; set; }  

		/// <summary>
		/// The identifier for the attribute value.
		/// </summary>
		public virtual uint AttributeId { get; set; }  

		/// <summary>
		/// The range of values to write within the specified value.
		/// </summary>
		public virtual string IndexRange { get; set; }  

		/// <summary>
		/// The value to write.
		/// </summary>
		public virtual DataValue Value { get; set; }  

	}
}

namespace Opc.Types
{
	/// <summary>
	/// The response to a TestStack request.
	/// </summary>
	public class TestStackResponse : IOpcObject, IOpcResponse
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Output is the echoed Variant that was sent as the request Input.
			get { return NodeIds.TestStackResponse_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The header for the response.
		/// </summary>
		public virtual ResponseHeader ResponseHeader { get; set; }  

		/// <summary>
		/// A value that the server is to echo back to the client.
		/// </summary>
		public virtual Variant Output { get; set; }  

	}
}

namespace Opc.Types
{
	/// <summary>
	/// The response to a TestStackEx request.
	/// </summary>
	public class TestStackExResponse : IOpcObject, IOpcResponse
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Output carries back the CompositeTestType value that was sent in the request Input.
			get { return NodeIds.TestStackExResponse_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The header for the response.
		/// </summary>
		public virtual ResponseHeader ResponseHeader { get; set; }  

		/// <summary>
		/// A very complex data type that the server is to echo back to the client.
		/// </summary>
		public virtual CompositeTestType Output { get; set; }  

	}
}

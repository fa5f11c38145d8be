namespace Opc.Types
{
	/// <summary>
	/// The request to echo a complex test value.
	/// </summary>
	public class TestStackExRequest : IOpcObject, IOpcRequest
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Iteration is signed. The request comment says that a value of 0 lets the server
			// choose the iteration from TestId.
			get { return NodeIds.TestStackExRequest_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The sequence number for the request.
		/// </summary>
		public uint RequestId { get; set; }

		/// <summary>
		/// The header for the request.
		/// </summary>
		public virtual RequestHeader RequestHeader { get; set; }  

		/// <summary>
		/// The test script identifier.
		/// </summary>
		public virtual uint TestId { get; set; }  

		/// <summary>
		/// A value that uniquely identifies position in test script.
		/// If this parameter is 0 then the server decides what the iteration is based on the TestId.
		/// </summary>
		public virtual int Iteration { get; set; }  

		/// <summary>
		/// A very complex data type that the server is to echo back to the client.
		/// </summary>
		public virtual CompositeTestType Input { get; set; }  

	}
}

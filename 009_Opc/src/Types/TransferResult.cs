namespace Opc.Types
{
	/// <summary>
	/// The result of transferring a subscription.
	/// </summary>
	public class TransferResult : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// AvailableSequenceNumbers are held as strings here, not as numbers.
			get { return NodeIds.TransferResult_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The status code for the transfer operation.
		/// </summary>
		public virtual StatusCodes StatusCode { get; set; }  

		/// <summary>
		/// A list of the available sequence numbers for the subscription.
		/// </summary>
		public virtual string[] AvailableSequenceNumbers { get; set; }  

	}
}

namespace Opc.Types
{
	/// <summary>
	/// Sent by the server when the status of the subscription changes.
	/// </summary>
	public class StatusChangeNotification : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// A single status with one diagnostic is reported for the whole subscription.
			get { return NodeIds.StatusChangeNotification_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The status for the subscription.
		/// </summary>
		public virtual StatusCodes Status { get; set; }  

		/// <summary>
		/// Diagnostic information associated with the status.
		/// </summary>
		public virtual DiagnosticInfo DiagnosticInfo { get; set; }  

	}
}

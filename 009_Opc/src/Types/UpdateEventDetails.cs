namespace Opc.Types
{
	/// <summary>
	/// A HistoryUpdateDetails used to update event information in the history database.
	/// </summary>
	public class UpdateEventDetails : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// Filter selects the events to update, and EventData supplies the new values.
			get { return NodeIds.UpdateEventDetails_Encoding_DefaultBinary; }
		}
		
		/// <summary>
		/// The NodeId of the node for which the history will be updated.
		/// </summary>
		public virtual NodeId NodeId { get; set; }  

		/// <summary>
		/// The type of update operation to be performed.
		/// </summary>
		public virtual HistoryUpdateMode PerformInsertReplace { get; set; }  

		/// <summary>
		/// A filter that determines which Events should be updated.
		/// </summary>
		public virtual EventFilter Filter { get; set; }  

		/// <summary>
		/// The Event notifications which contain the values to use for the update.
		/// </summary>
		public virtual EventNotification EventData { get; set; }  

	}
}

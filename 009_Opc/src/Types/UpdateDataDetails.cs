namespace Opc.Types
{
	/// <summary>
	/// A HistoryUpdateDetails used to update data values in the historian database.
	/// </summary>
	public class UpdateDataDetails : IOpcObject
	{
		/// <summary>
		/// The identifier for the DefaultBinary encoding.
		/// </summary>
		public NodeIds BinaryEncodingId
		{
			// When the mode is delete, UpdateValue still carries the range of the delete. Its
			// first value gives the start time and its second gives the end time.
			get { return NodeIds.UpdateDataDetails_Encoding_DefaultBinary; }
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
		/// The data value to insert or replace.
		/// If the PerformInsertReplace parameter is DELETE it is still required to specify
		/// the value for the UpdateValue parameter. The first dataValue in the updateValue
		/// specifies the startTime, the second dataValue in the updateValue specifies endTime.
		/// In this case the StatusCode of both dataValues are ignored.
		/// </summary>
		public virtual HistoryData UpdateValue { get; set; }  
 
	}
}

namespace Opc.Types
{
    /// <summary>
    /// A filter that selects on the occurrance of a data change.
    /// </summary>
    public class DataChangeFilter : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DataChangeFilter_Encoding_DefaultBinary;
        /// <summary>
        /// Gets or sets the Trigger.
        /// </summary>
        public virtual DataChangeTrigger Trigger { get; set; }

        /// <summary>
        /// Gets or sets the DeadbandType.
        /// </summary>
        public virtual uint DeadbandType { get; set; }

        /// <summary>
        /// Gets or sets the DeadbandValue.
        /// </summary>
        public virtual double DeadbandValue { get; set; }
        #endregion
    }

    /// <summary>
    /// A data change notification for a monitored item.
    /// </summary>
    public class MonitoredItemNotification : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.MonitoredItemNotification_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ClientHandle.
        /// </summary>
        public virtual uint ClientHandle { get; set; }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public virtual DataValue Value { get; set; }        
        #endregion
    }

    /// <summary>
    /// A data change notification for a monitored item.
    /// </summary>
    public class DataChangeNotification : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DataChangeNotification_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the MonitoredItems.
        /// </summary>
        public virtual MonitoredItemNotification[] MonitoredItems { get; set; }

        /// <summary>
        /// Gets or sets the DiagnosticInfos.
        /// </summary>
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
    }
}

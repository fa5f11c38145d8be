namespace Opc.Types
{
    /// <summary>
    /// A response for the monitored item creation.
    /// </summary>
    public class CreateMonitoredItemsResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.CreateMonitoredItemsResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the results of the item creation.
        /// </summary>
        public virtual MonitoredItemCreateResult[] Results { get; set; }

        /// <summary>
        /// Gets or sets the diagnostic information for the creation of the monitored items.
        /// </summary>
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
    }
}

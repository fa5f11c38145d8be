namespace Opc.Types
{
    /// <summary>
    /// A monitored item create result.
    /// </summary>
    public class MonitoredItemCreateResult : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.MonitoredItemCreateResult_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the StatusCode.
        /// </summary>
        public virtual StatusCodes StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the MonitoredItemId.
        /// </summary>
        public virtual uint MonitoredItemId { get; set; }

        /// <summary>
        /// Gets or sets the RevisedSamplingInterval.
        /// </summary>
        public virtual double RevisedSamplingInterval { get; set; }

        /// <summary>
        /// Gets or sets the RevisedQueueSize.
        /// </summary>
        public virtual uint RevisedQueueSize { get; set; }

        /// <summary>
        /// Gets or sets the FilterResult.
        /// </summary>
        public virtual ExtensionObject FilterResult { get; set; }
        #endregion
    }
}

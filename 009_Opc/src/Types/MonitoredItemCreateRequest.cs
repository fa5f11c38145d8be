#pragma warning disable 1591

namespace Opc.Types
{
    #region MonitoredItemCreateRequest Class
#if (!OPCUA_EXCLUDE_MonitoredItemCreateRequest)
    /// <summary>
    /// Create an item to monitor.
    /// </summary>
    public class MonitoredItemCreateRequest : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.MonitoredItemCreateRequest_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ReadValueId ItemToMonitor { get; set; }

        /// <remarks />
        public virtual MonitoringMode MonitoringMode { get; set; }

        /// <remarks />
        public virtual MonitoringParameters RequestedParameters { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591

namespace Opc.Types
{
    #region CreateMonitoredItemsRequest Class
#if (!OPCUA_EXCLUDE_CreateMonitoredItemsRequest)
    /// <summary>
    /// Creates one or more monitored items for an existing subscription.
    /// </summary>
    public class CreateMonitoredItemsRequest : IOpcObject, IOpcRequest

    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CreateMonitoredItemsRequest_Encoding_DefaultBinary; }
        }

        public uint RequestId { get; set; }

        #region Public Properties
        /// <remarks />
        public virtual RequestHeader RequestHeader { get; set; }

        /// <remarks />
        public virtual uint SubscriptionId { get; set; }

        /// <remarks />
        public virtual TimestampsToReturn TimestampsToReturn { get; set; }

        /// <remarks />
        public virtual MonitoredItemCreateRequest[] ItemsToCreate { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

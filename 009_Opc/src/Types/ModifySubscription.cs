namespace Opc.Types
{
    /// <summary>
    /// A request for the subscription creation.
    /// </summary>
    public class CreateSubscriptionRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.CreateSubscriptionRequest_Encoding_DefaultBinary;
        #endregion

        #region IOpcRequest Members       
        /// <summary>
        /// Gets or sets the requestId.
        /// </summary>
        public uint RequestId { get; set; }

        /// <summary>
        /// Gets or sets the RequestHeader.
        /// </summary>
        public virtual RequestHeader RequestHeader { get; set; }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the RequestedPublishingInterval.
        /// </summary>
        public virtual double RequestedPublishingInterval { get; set; }

        /// <summary>
        /// Gets or sets the RequestedLifetimeCount.
        /// </summary>
        public virtual uint RequestedLifetimeCount { get; set; }

        /// <summary>
        /// Gets or sets the RequestedMaxKeepAliveCount.
        /// </summary>
        public virtual uint RequestedMaxKeepAliveCount { get; set; }

        /// <summary>
        /// Gets or sets the MaxNotificationsPerPublish.
        /// </summary>
        public virtual uint MaxNotificationsPerPublish { get; set; }

        /// <summary>
        /// Gets or sets the PublishingEnabled.
        /// </summary>
        public virtual bool PublishingEnabled { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        public virtual byte Priority { get; set; }
        #endregion
    }

    /// <summary>
    /// A response for the subscription creation.
    /// </summary>
    public class CreateSubscriptionResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.CreateSubscriptionResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the subscriptionId.
        /// </summary>
        public virtual uint SubscriptionId { get; set; }

        /// <summary>
        /// Gets or sets the revisedPublishingInterval.
        /// </summary>
        public virtual double RevisedPublishingInterval { get; set; }

        /// <summary>
        /// Gets or sets the revisedLifetimeCount.
        /// </summary>
        public virtual uint RevisedLifetimeCount { get; set; }

        /// <summary>
        /// Gets or sets the revisedMaxKeepAliveCount.
        /// </summary>
        public virtual uint RevisedMaxKeepAliveCount { get; set; }
        #endregion
    }
}

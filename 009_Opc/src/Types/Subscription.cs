namespace Opc.Types
{
    /// <summary>
    /// A request to delete subscriptions.
    /// </summary>
    public class DeleteSubscriptionsRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteSubscriptionsRequest_Encoding_DefaultBinary;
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
        /// Gets or sets the SubscriptionIds.
        /// </summary>
        public virtual uint[] SubscriptionIds { get; set; }
        #endregion
    }

    /// <summary>
    /// A response to delete subscriptions.
    /// </summary>
    public class DeleteSubscriptionsResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteSubscriptionsResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the Results.
        /// </summary>
        public virtual StatusCodes[] Results { get; set; }

        /// <summary>
        /// Gets or sets the DiagnosticInfos.
        /// </summary>
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
    }
}

namespace Opc.Types
{
    /// <summary>
    /// A request for the enumeration of servers.
    /// </summary>
    public class FindServersRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.FindServersRequest_Encoding_DefaultBinary;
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
        /// Gets or sets the endpointUrl.
        /// </summary>
        public virtual string EndpointUrl { get; set; }

        /// <summary>
        /// Gets or sets the localeIds.
        /// </summary>
        public virtual string[] LocaleIds { get; set; }

        /// <summary>
        /// Gets or sets the serverUris.
        /// </summary>
        public virtual string[] ServerUris { get; set; }
        #endregion
    }

    /// <summary>
    /// A response to a FindServers request.
    /// </summary>
    public class FindServersResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.FindServersResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the Servers.
        /// </summary>
        public virtual ApplicationDescription[] Servers { get; set; }
        #endregion
    }

    /// <summary>
    /// A request for the enumeration of endpoints.
    /// </summary>
    public class GetEndpointsRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.GetEndpointsRequest_Encoding_DefaultBinary;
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
        /// Gets or sets the EndpointUrl.
        /// </summary>
        public virtual string EndpointUrl { get; set; }

        /// <summary>
        /// Gets or sets the LocaleIds.
        /// </summary>
        public virtual string[] LocaleIds { get; set; }

        /// <summary>
        /// Gets or sets the ProfileUris.
        /// </summary>
        public virtual string[] ProfileUris { get; set; }
        #endregion
    }

    /// <summary>
    /// A response to a GetEndpoints request.
    /// </summary>
    public class GetEndpointsResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.GetEndpointsResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the Endpoints.
        /// </summary>
        public virtual EndpointDescription[] Endpoints { get; set; }
        #endregion
    }
}

namespace Opc.Types
{
    /// <summary>
    /// A request for a new UA session.
    /// </summary>
    public class CreateSessionRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.CreateSessionRequest_Encoding_DefaultBinary;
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
        /// Gets or sets the clientDescription.
        /// </summary>
        public virtual ApplicationDescription ClientDescription { get; set; }

        /// <summary>
        /// Gets or sets the serverUri.
        /// </summary>
        public virtual string ServerUri { get; set; }

        /// <summary>
        /// Gets or sets the endpointUrl.
        /// </summary>
        public virtual string EndpointUrl { get; set; }

        /// <summary>
        /// Gets or sets the sessionName.
        /// </summary>
        public virtual string SessionName { get; set; }

        /// <summary>
        /// Gets or sets the clientNonce.
        /// </summary>
        public virtual ByteString ClientNonce { get; set; }

        /// <summary>
        /// Gets or sets the clientCertificate.
        /// </summary>
        public virtual ByteString ClientCertificate { get; set; }

        /// <summary>
        /// Gets or sets the requestedSessionTimeout.
        /// </summary>
        public virtual double RequestedSessionTimeout { get; set; }

        /// <summary>
        /// Gets or sets the maxResponseMessageSize.
        /// </summary>
        public virtual uint MaxResponseMessageSize { get; set; }
        #endregion
    }

    /// <summary>
    /// A user token policy description.
    /// </summary>
    public class UserTokenPolicy : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.UserTokenPolicy_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the policyId.
        /// </summary>
        public virtual string PolicyId { get; set; }

        /// <summary>
        /// Gets or sets the tokenType.
        /// </summary>
        public virtual UserTokenType TokenType { get; set; }

        /// <summary>
        /// Gets or sets the issuedTokenType.
        /// </summary>
        public virtual string IssuedTokenType { get; set; }

        /// <summary>
        /// Gets or sets the issuerEndpointUrl.
        /// </summary>
        public virtual string IssuerEndpointUrl { get; set; }

        /// <summary>
        /// Gets or sets the securityPolicyUri.
        /// </summary>
        public virtual string SecurityPolicyUri { get; set; }
        #endregion
    }

    /// <summary>
    /// A description of an endpoint.
    /// </summary>
    public class EndpointDescription : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.EndpointDescription_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the endpointUrl.
        /// </summary>
        public virtual string EndpointUrl { get; set; }

        /// <summary>
        /// Gets or sets the server.
        /// </summary>
        public virtual ApplicationDescription Server { get; set; }

        /// <summary>
        /// Gets or sets the serverCertificate.
        /// </summary>
        public virtual ByteString ServerCertificate { get; set; }

        /// <summary>
        /// Gets or sets the securityMode.
        /// </summary>
        public virtual MessageSecurityMode SecurityMode { get; set; }

        /// <summary>
        /// Gets or sets the securityPolicyUri.
        /// </summary>
        public virtual string SecurityPolicyUri { get; set; }

        /// <summary>
        /// Gets or sets the userIdentityTokens.
        /// </summary>
        public virtual UserTokenPolicy[] UserIdentityTokens { get; set; }

        /// <summary>
        /// Gets or sets the transportProfileUri.
        /// </summary>
        public virtual string TransportProfileUri { get; set; }

        /// <summary>
        /// Gets or sets the securityLevel.
        /// </summary>
        public virtual byte SecurityLevel { get; set; }
        #endregion
    }

    /// <summary>
    /// A response for the session creation.
    /// </summary>
    public class CreateSessionResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.CreateSessionResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the sessionId.
        /// </summary>
        public virtual NodeId SessionId { get; set; }

        /// <summary>
        /// Gets or sets the authenticationToken.
        /// </summary>
        public virtual NodeId AuthenticationToken { get; set; }

        /// <summary>
        /// Gets or sets the revisedSessionTimeout.
        /// </summary>
        public virtual double RevisedSessionTimeout { get; set; }

        /// <summary>
        /// Gets or sets the serverNonce.
        /// </summary>
        public virtual ByteString ServerNonce { get; set; }

        /// <summary>
        /// Gets or sets the serverCertificate.
        /// </summary>
        public virtual ByteString ServerCertificate { get; set; }

        /// <summary>
        /// Gets or sets the serverEndpoints.
        /// </summary>
        public virtual EndpointDescription[] ServerEndpoints { get; set; }

        /// <summary>
        /// Gets or sets the serverSoftwareCertificates.
        /// </summary>
        public virtual SignedSoftwareCertificate[] ServerSoftwareCertificates { get; set; }

        /// <summary>
        /// Gets or sets the SignatureData.
        /// </summary>
        public virtual SignatureData ServerSignature { get; set; }

        /// <summary>
        /// Gets or sets the maxRequestMessageSize.
        /// </summary>
        public virtual uint MaxRequestMessageSize { get; set; }
        #endregion
    }
}

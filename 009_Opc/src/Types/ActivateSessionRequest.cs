#pragma warning disable 1591



namespace Opc.Types
{
    #region ActivateSessionRequest Class
#if (!OPCUA_EXCLUDE_ActivateSessionRequest)
    /// <summary>
    /// <para>
    /// Assigns a SecureChannel to a Session (see Part 4). The identity token is either
    /// sent with this request or with a subsequently re-activate request.
    /// </para>
    /// </summary>
    public class ActivateSessionRequest : IOpcObject, IOpcRequest
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ActivateSessionRequest_Encoding_DefaultBinary; }
        }

        public uint RequestId { get; set; }

        #region Public Properties
        /// <remarks />
        public virtual RequestHeader RequestHeader { get; set; }

        /// <remarks />
        public virtual SignatureData ClientSignature { get; set; }

        /// <remarks />
        public virtual SignedSoftwareCertificate[] ClientSoftwareCertificates { get; set; }

        /// <remarks />
        public virtual string[] LocaleIds { get; set; }

        /// <remarks />
        public virtual ExtensionObject UserIdentityToken { get; set; }

        /// <remarks />
        public virtual SignatureData UserTokenSignature { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

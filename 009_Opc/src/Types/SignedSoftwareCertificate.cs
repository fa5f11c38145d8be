#pragma warning disable 1591



namespace Opc.Types
{
    #region SignedSoftwareCertificate Class
#if (!OPCUA_EXCLUDE_SignedSoftwareCertificate)
    /// <summary>
    /// <para>Certificate and a signature.</para>
    /// </summary>
    public class SignedSoftwareCertificate : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.SignedSoftwareCertificate_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ByteString CertificateData { get; set; }

        /// <remarks />
        public virtual ByteString Signature { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591



namespace Opc.Types
{
    #region SignatureData Class
#if (!OPCUA_EXCLUDE_SignatureData)
    /// <summary>
    /// <para>Contains a digital signature.</para>
    /// </summary>
    public class SignatureData : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.SignatureData_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual string Algorithm { get; set; }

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

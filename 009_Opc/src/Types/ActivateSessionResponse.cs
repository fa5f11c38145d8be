#pragma warning disable 1591



namespace Opc.Types
{
    #region ActivateSessionResponse Class
#if (!OPCUA_EXCLUDE_ActivateSessionResponse)
    /// <summary>
    /// <para>
    /// Reassigns a SecureChannel to an existing Session.
    /// </para>
    /// </summary>
    public class ActivateSessionResponse : IOpcObject, IOpcResponse
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ActivateSessionResponse_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <remarks />
        public virtual ByteString ServerNonce { get; set; }

        /// <remarks />
        public virtual StatusCodes[] Results { get; set; }

        /// <remarks />
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

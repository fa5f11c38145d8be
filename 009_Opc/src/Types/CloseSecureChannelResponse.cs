#pragma warning disable 1591

namespace Opc.Types
{
    #region CloseSecureChannelResponse Class
#if (!OPCUA_EXCLUDE_CloseSecureChannelResponse)
    /// <summary>
    /// <para>
    /// Closes a secure channel.
    /// </para>
    /// </summary>
    public class CloseSecureChannelResponse : IOpcObject, IOpcResponse      

    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CloseSecureChannelResponse_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ResponseHeader ResponseHeader { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

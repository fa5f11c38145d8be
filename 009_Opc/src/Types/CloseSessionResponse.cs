#pragma warning disable 1591

namespace Opc.Types
{
    #region CloseSessionResponse Class
#if (!OPCUA_EXCLUDE_CloseSessionResponse)
    /// <summary>
    /// Removes a session with the server.
    /// </summary>
    public class CloseSessionResponse : IOpcObject, IOpcResponse      

    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CloseSessionResponse_Encoding_DefaultBinary; }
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

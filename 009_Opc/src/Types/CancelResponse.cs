#pragma warning disable 1591

namespace Opc.Types
{
    #region CancelResponse Class
#if (!OPCUA_EXCLUDE_CancelResponse)
    /// <summary>
    /// Cancels one or more operations.
    /// </summary>
    public class CancelResponse : IOpcObject, IOpcResponse
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CancelResponse_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <remarks />
        public virtual uint CancelCount { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591



namespace Opc.Types
{
    #region AddNodesResponse Class
#if (!OPCUA_EXCLUDE_AddNodesResponse)
    /// <summary>
    /// Adds one or more nodes to the server.
    /// </summary>
    public class AddNodesResponse : IOpcObject, IOpcResponse
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.AddNodesResponse_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <remarks />
        public virtual AddNodesResult[] Results { get; set; }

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

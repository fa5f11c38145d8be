#pragma warning disable 1591



namespace Opc.Types
{
    #region BrowseResponse Class
#if (!OPCUA_EXCLUDE_BrowseResponse)
    /// <summary>
    /// <para>
    /// Browse the references for one or more nodes.
    /// </para>
    /// </summary>
    public class BrowseResponse : IOpcObject, IOpcResponse
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.BrowseResponse_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <remarks />
        public virtual BrowseResult[] Results { get; set; }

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

#pragma warning disable 1591



namespace Opc.Types
{
    #region BrowseNextResponse Class
#if (!OPCUA_EXCLUDE_BrowseNextResponse)
    /// <summary>
    /// <para>Continues one or more browse operations.</para>
    /// </summary>
    public class BrowseNextResponse : IOpcObject, IOpcResponse
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.BrowseNextResponse_Encoding_DefaultBinary; }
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

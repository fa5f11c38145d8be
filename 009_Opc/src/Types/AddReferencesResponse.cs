#pragma warning disable 1591



namespace Opc.Types
{
    #region AddReferencesResponse Class
#if (!OPCUA_EXCLUDE_AddReferencesResponse)
    /// <summary>
    /// Add one or more references to the server address space.
    /// </summary>
    public class AddReferencesResponse : IOpcObject, IOpcResponse
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.AddReferencesResponse_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ResponseHeader ResponseHeader { get; set; }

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

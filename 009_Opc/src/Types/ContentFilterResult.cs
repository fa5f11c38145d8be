#pragma warning disable 1591



namespace Opc.Types
{
    #region ContentFilterResult Class
#if (!OPCUA_EXCLUDE_ContentFilterResult)
    /// <summary>
    /// Contains the validation results for a ContentFilter.
    /// </summary>
    public class ContentFilterResult : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ContentFilterResult_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ContentFilterElementResult[] ElementResults { get; set; }

        /// <remarks />
        public virtual DiagnosticInfo[] ElementDiagnosticInfos { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591



namespace Opc.Types
{
    #region ContentFilterElementResult Class
#if (!OPCUA_EXCLUDE_ContentFilterElementResult)
    /// <summary>
    /// <para>Contains the validation results for a ContentFilterElement.</para>
    /// </summary>
    public class ContentFilterElementResult : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ContentFilterElementResult_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual StatusCodes StatusCode { get; set; }

        /// <remarks />
        public virtual StatusCodes[] OperandStatusCodes { get; set; }

        /// <remarks />
        public virtual DiagnosticInfo[] OperandDiagnosticInfos { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

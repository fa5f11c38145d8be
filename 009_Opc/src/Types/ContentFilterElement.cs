#pragma warning disable 1591



namespace Opc.Types
{
    #region ContentFilterElement Class
#if (!OPCUA_EXCLUDE_ContentFilterElement)
    /// <summary>
    /// An element in a content filter.
    /// </summary>
    public class ContentFilterElement : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ContentFilterElement_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual FilterOperator FilterOperator { get; set; }

        /// <remarks />
        public virtual ExtensionObject[] FilterOperands { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

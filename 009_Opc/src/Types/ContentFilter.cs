#pragma warning disable 1591



namespace Opc.Types
{
    #region ContentFilter Class
#if (!OPCUA_EXCLUDE_ContentFilter)
    /// <summary>
    /// Defines a content filter using an extendable graph partial syntax.
    /// </summary>
    public class ContentFilter : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ContentFilter_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ContentFilterElement[] Elements { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

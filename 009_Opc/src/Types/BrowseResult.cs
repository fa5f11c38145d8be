#pragma warning disable 1591



namespace Opc.Types
{
    #region BrowseResult Class
#if (!OPCUA_EXCLUDE_BrowseResult)
    /// <summary>
    /// The result of a browse operation.
    /// </summary>
    public class BrowseResult : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.BrowseResult_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual StatusCodes StatusCode { get; set; }

        /// <remarks />
        public virtual ByteString ContinuationPoint { get; set; }

        /// <remarks />
        public virtual ReferenceDescription[] References { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

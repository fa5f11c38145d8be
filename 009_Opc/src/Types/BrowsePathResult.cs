#pragma warning disable 1591

namespace Opc.Types
{
    #region BrowsePathResult Class
#if (!OPCUA_EXCLUDE_BrowsePathResult)
    /// <summary>
    /// The result of a translate operation.
    /// </summary>
    public class BrowsePathResult : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.BrowsePathResult_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual StatusCodes StatusCode { get; set; }

        /// <remarks />
        public virtual BrowsePathTarget[] Targets { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591

namespace Opc.Types
{
    #region BrowsePathTarget Class
#if (!OPCUA_EXCLUDE_BrowsePathTarget)
    /// <summary>
    /// The target of the browse path.
    /// </summary>
    public class BrowsePathTarget : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.BrowsePathTarget_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ExpandedNodeId TargetId { get; set; }

        /// <remarks />
        public virtual uint RemainingPathIndex { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

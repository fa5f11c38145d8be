#pragma warning disable 1591

namespace Opc.Types
{
    #region BrowsePath Class
#if (!OPCUA_EXCLUDE_BrowsePath)
    /// <summary>
    /// A string path constructued from the BrowseNames of a set of nodes.
    /// </summary>
    public class BrowsePath : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.BrowsePath_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual NodeId StartingNode { get; set; }

        /// <remarks />
        public virtual RelativePath RelativePath { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

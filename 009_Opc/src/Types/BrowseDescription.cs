#pragma warning disable 1591

namespace Opc.Types
{
    #region BrowseDescription Class
#if (!OPCUA_EXCLUDE_BrowseDescription)
    /// <summary>
    /// Describes how a View should be browsed.
    /// </summary>
    public class BrowseDescription : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.BrowseDescription_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual NodeId NodeId { get; set; }

        /// <remarks />
        public virtual BrowseDirection BrowseDirection { get; set; }

        /// <remarks />
        public virtual NodeId ReferenceTypeId { get; set; }

        /// <remarks />
        public virtual bool IncludeSubtypes { get; set; }

        /// <remarks />
        public virtual uint NodeClassMask { get; set; }

        /// <remarks />
        public virtual uint ResultMask { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

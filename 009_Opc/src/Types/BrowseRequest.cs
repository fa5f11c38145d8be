#pragma warning disable 1591



namespace Opc.Types
{
    #region BrowseRequest Class
#if (!OPCUA_EXCLUDE_BrowseRequest)
    /// <summary>
    /// <para>Browses the references from one or more source nodes.</para>
    /// </summary>
    public class BrowseRequest : IOpcObject, IOpcRequest
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.BrowseRequest_Encoding_DefaultBinary; }
        }

        public uint RequestId { get; set; }
        #region Public Properties
        /// <remarks />
        public virtual RequestHeader RequestHeader { get; set; }

        /// <remarks />
        public virtual ViewDescription View { get; set; }

        /// <remarks />
        public virtual uint RequestedMaxReferencesPerNode { get; set; }

        /// <remarks />
        public virtual BrowseDescription[] NodesToBrowse { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

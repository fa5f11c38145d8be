#pragma warning disable 1591



namespace Opc.Types
{
    #region BrowseNextRequest Class
#if (!OPCUA_EXCLUDE_BrowseNextRequest)
    /// <summary>
    /// Continues one or more browse operations. that were stopped because of
    /// usage constraints.
    /// </summary>
    public class BrowseNextRequest : IOpcObject, IOpcRequest
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.BrowseNextRequest_Encoding_DefaultBinary; }
        }

        public uint RequestId { get; set; }

        #region Public Properties
        /// <remarks />
        public virtual RequestHeader RequestHeader { get; set; }

        /// <remarks />
        public virtual bool ReleaseContinuationPoints { get; set; }

        /// <remarks />
        public virtual ByteString[] ContinuationPoints { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

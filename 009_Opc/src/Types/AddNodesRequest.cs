#pragma warning disable 1591



namespace Opc.Types
{
    #region AddNodesRequest Class
#if (!OPCUA_EXCLUDE_AddNodesRequest)
    /// <summary>
    /// <para>Adds one or more nodes.</para>
    /// </summary>
    public class AddNodesRequest : IOpcObject, IOpcRequest
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.AddNodesRequest_Encoding_DefaultBinary; }
        }

        public uint RequestId { get; set; }

        #region Public Properties
        /// <remarks />
        public virtual RequestHeader RequestHeader { get; set; }

        /// <remarks />
        public virtual AddNodesItem[] NodesToAdd { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

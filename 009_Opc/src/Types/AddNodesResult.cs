#pragma warning disable 1591



namespace Opc.Types
{
    #region AddNodesResult Class
#if (!OPCUA_EXCLUDE_AddNodesResult)
    /// <summary>
    /// A result of an add node operation.
    /// </summary>
    public class AddNodesResult : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.AddNodesResult_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual StatusCodes StatusCode { get; set; }

        /// <remarks />
        public virtual NodeId AddedNodeId { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591



namespace Opc.Types
{
    #region AddReferencesItem Class
#if (!OPCUA_EXCLUDE_AddReferencesItem)
    /// <summary>
    /// A request to add a reference to the server address space.
    /// </summary>
    public class AddReferencesItem : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.AddReferencesItem_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual NodeId SourceNodeId { get; set; }

        /// <remarks />
        public virtual NodeId ReferenceTypeId { get; set; }

        /// <remarks />
        public virtual bool IsForward { get; set; }

        /// <remarks />
        public virtual string TargetServerUri { get; set; }

        /// <remarks />
        public virtual ExpandedNodeId TargetNodeId { get; set; }

        /// <remarks />
        public virtual NodeClass TargetNodeClass { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

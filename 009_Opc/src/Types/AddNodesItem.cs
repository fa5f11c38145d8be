#pragma warning disable 1591



namespace Opc.Types
{
    #region AddNodesItem Class
#if (!OPCUA_EXCLUDE_AddNodesItem)
    /// <summary>
    /// A request to add a node to the server address space.
    /// </summary>
    public class AddNodesItem : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.AddNodesItem_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ExpandedNodeId ParentNodeId { get; set; }

        /// <remarks />
        public virtual NodeId ReferenceTypeId { get; set; }

        /// <remarks />
        public virtual ExpandedNodeId RequestedNewNodeId { get; set; }

        /// <remarks />
        public virtual QualifiedName BrowseName { get; set; }

        /// <remarks />
        public virtual NodeClass NodeClass { get; set; }

        /// <remarks />
        public virtual ExtensionObject NodeAttributes { get; set; }

        /// <remarks />
        public virtual ExpandedNodeId TypeDefinition { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

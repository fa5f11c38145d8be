#pragma warning disable 1591



namespace Opc.Types
{
    #region ReferenceDescription Class
#if (!OPCUA_EXCLUDE_ReferenceDescription)
    /// <summary>
    /// Describes a reference.
    /// </summary>
    public class ReferenceDescription : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ReferenceDescription_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual NodeId ReferenceTypeId { get; set; }

        /// <remarks />
        public virtual bool IsForward { get; set; }

        /// <remarks />
        public virtual ExpandedNodeId NodeId { get; set; }

        /// <remarks />
        public virtual QualifiedName BrowseName { get; set; }

        /// <remarks />
        public virtual LocalizedText DisplayName { get; set; }

        /// <remarks />
        public virtual NodeClass NodeClass { get; set; }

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

#pragma warning disable 1591

namespace Opc.Types
{
    #region AttributeOperand Class
#if (!OPCUA_EXCLUDE_AttributeOperand)
    /// <summary>
    /// An operand that selects an element within a Node's
    /// NodeAttributes value for use elsewhere in the filter evaluation.
    /// </summary>
    public class AttributeOperand : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.AttributeOperand_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual NodeId NodeId { get; set; }

        /// <remarks />
        public virtual string Alias { get; set; }

        /// <remarks />
        public virtual RelativePath BrowsePath { get; set; }

        /// <remarks />
        public virtual uint AttributeId { get; set; }

        /// <remarks />
        public virtual string IndexRange { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591

namespace Opc.Types
{
    #region ReadValueId Class
#if (!OPCUA_EXCLUDE_ReadValueId)
    /// <summary>
    /// Identifies an item to monitor.
    /// </summary>
    public class ReadValueId : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ReadValueId_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual NodeId NodeId { get; set; }

        /// <remarks />
        public virtual uint AttributeId { get; set; }

        /// <remarks />
        public virtual string IndexRange { get; set; }

        /// <remarks />
        public virtual QualifiedName DataEncoding { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

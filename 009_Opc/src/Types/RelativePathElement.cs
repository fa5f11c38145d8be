#pragma warning disable 1591

namespace Opc.Types
{
    #region RelativePathElement Class
#if (!OPCUA_EXCLUDE_RelativePathElement)
    /// <summary>
    /// An element in a relative path.
    /// </summary>
    public class RelativePathElement : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.RelativePathElement_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual NodeId ReferenceTypeId { get; set; }

        /// <remarks />
        public virtual bool IsInverse { get; set; }

        /// <remarks />
        public virtual bool IncludeSubtypes { get; set; }

        /// <remarks />
        public virtual QualifiedName TargetName { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

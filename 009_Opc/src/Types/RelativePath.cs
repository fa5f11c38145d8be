#pragma warning disable 1591

namespace Opc.Types
{
    #region RelativePath Class
#if (!OPCUA_EXCLUDE_RelativePath)
    /// <summary>
    /// A path made up of a sequence of relative path elements.
    /// </summary>
    public class RelativePath : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.RelativePath_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual RelativePathElement[] Elements { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

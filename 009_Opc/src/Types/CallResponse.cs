#pragma warning disable 1591

namespace Opc.Types
{
    #region CallResponse Class
#if (!OPCUA_EXCLUDE_CallResponse)
    /// <summary>
    /// Calls (invokes) a list of methods.
    /// </summary>
    public class CallResponse : IOpcObject, IOpcResponse
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CallResponse_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <remarks />
        public virtual CallMethodResult[] Results { get; set; }

        /// <remarks />
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

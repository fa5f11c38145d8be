#pragma warning disable 1591

namespace Opc.Types
{
    #region CallMethodResult Class
#if (!OPCUA_EXCLUDE_CallMethodResult)
    /// <summary>
    /// <para>Result of a method call.</para>
    /// </summary>
    public class CallMethodResult : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CallMethodResult_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual StatusCodes StatusCode { get; set; }

        /// <remarks />
        public virtual StatusCodes[] InputArgumentResults { get; set; }

        /// <remarks />
        public virtual DiagnosticInfo[] InputArgumentDiagnosticInfos { get; set; }

        /// <remarks />
        public virtual Variant[] OutputArguments { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

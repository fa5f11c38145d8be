#pragma warning disable 1591

namespace Opc.Types
{
    #region CallMethodRequest Class
#if (!OPCUA_EXCLUDE_CallMethodRequest)
    /// <summary>
    /// <para>A request to call a method.</para>
    /// </summary>
    public class CallMethodRequest : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CallMethodRequest_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual NodeId ObjectId { get; set; }

        /// <remarks />
        public virtual NodeId MethodId { get; set; }

        /// <remarks />
        public virtual Variant[] InputArguments { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

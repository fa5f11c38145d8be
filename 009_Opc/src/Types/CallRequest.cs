#pragma warning disable 1591

namespace Opc.Types
{
    #region CallRequest Class
#if (!OPCUA_EXCLUDE_CallRequest)
    /// <summary>
    /// <para>Calls (invokes) a list of methods.</para>
    /// </summary>
    public class CallRequest : IOpcObject, IOpcRequest

    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CallRequest_Encoding_DefaultBinary; }
        }

        public uint RequestId { get; set; }

        #region Public Properties
        /// <remarks />
        public virtual RequestHeader RequestHeader { get; set; }

        /// <remarks />
        public virtual CallMethodRequest[] MethodsToCall { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

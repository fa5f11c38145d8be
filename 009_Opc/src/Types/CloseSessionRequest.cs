#pragma warning disable 1591

namespace Opc.Types
{
    #region CloseSessionRequest Class
#if (!OPCUA_EXCLUDE_CloseSessionRequest)
 /// <summary>
 /// <para>Closes a session with the server.</para>
 /// </summary>
    public class CloseSessionRequest : IOpcObject, IOpcRequest      

    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CloseSessionRequest_Encoding_DefaultBinary; }
        }

        public uint RequestId { get; set; }

        #region Public Properties
        /// <remarks />
        public virtual RequestHeader RequestHeader { get; set; }

        /// <remarks />
        public virtual bool DeleteSubscriptions { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

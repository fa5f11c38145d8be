#pragma warning disable 1591

namespace Opc.Types
{
    #region CloseSecureChannelRequest Class
#if (!OPCUA_EXCLUDE_CloseSecureChannelRequest)
    /// <summary>
    /// <para>
    /// Closes a secure channel.
    /// </para>
    /// </summary>
    public class CloseSecureChannelRequest : IOpcObject, IOpcRequest      

    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CloseSecureChannelRequest_Encoding_DefaultBinary; }
        }

        public uint RequestId { get; set; }

        #region Public Properties
        /// <remarks />
        public virtual RequestHeader RequestHeader { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

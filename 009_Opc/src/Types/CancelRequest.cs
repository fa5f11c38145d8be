#pragma warning disable 1591

namespace Opc.Types
{
    #region CancelRequest Class
#if (!OPCUA_EXCLUDE_CancelRequest)
    /// <summary>
    /// <para>Cancels one or more outstanding requests.</para>
    /// </summary>
    public class CancelRequest : IOpcObject, IOpcRequest

    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CancelRequest_Encoding_DefaultBinary; }
        }

        public uint RequestId { get; set; }

        #region Public Properties
        /// <remarks />
        public virtual RequestHeader RequestHeader { get; set; }

        /// <remarks />
        public virtual uint RequestHandle { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591
using System;

namespace Opc.Types
{
    #region ChannelSecurityToken Class
#if (!OPCUA_EXCLUDE_ChannelSecurityToken)
    /// <summary>
    /// <para>
    /// Indicates the set of cryptography keys that are being used for a secure channel.
    /// </para>
    /// </summary>
    public class ChannelSecurityToken : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ChannelSecurityToken_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual uint ChannelId { get; set; }

        /// <remarks />
        public virtual uint TokenId { get; set; }

        /// <remarks />
        public virtual DateTime CreatedAt { get; set; }

        /// <remarks />
        public virtual uint RevisedLifetime { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

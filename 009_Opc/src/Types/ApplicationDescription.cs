#pragma warning disable 1591



namespace Opc.Types
{
    #region ApplicationDescription Class
#if (!OPCUA_EXCLUDE_ApplicationDescription)
    /// <summary>
    /// <para>Describes an application and how to find it.</para>
    /// </summary>
    public class ApplicationDescription : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ApplicationDescription_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual string ApplicationUri { get; set; }

        /// <remarks />
        public virtual string ProductUri { get; set; }

        /// <remarks />
        public virtual LocalizedText ApplicationName { get; set; }

        /// <remarks />
        public virtual ApplicationType ApplicationType { get; set; }

        /// <remarks />
        public virtual string GatewayServerUri { get; set; }

        /// <remarks />
        public virtual string DiscoveryProfileUri { get; set; }

        /// <remarks />
        public virtual string[] DiscoveryUrls { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591

namespace Opc.Types
{
    #region MonitoringParameters Class
#if (!OPCUA_EXCLUDE_MonitoringParameters)
    /// <summary>
    /// <para>The parameters used to monitor an item.</para>
    /// </summary>
    public class MonitoringParameters : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.MonitoringParameters_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual uint ClientHandle { get; set; }

        /// <remarks />
        public virtual double SamplingInterval { get; set; }

        /// <remarks />
        public virtual ExtensionObject Filter { get; set; }

        /// <remarks />
        public virtual uint QueueSize { get; set; }

        /// <remarks />
        public virtual bool DiscardOldest { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

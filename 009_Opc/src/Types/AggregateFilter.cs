#pragma warning disable 1591

using System;


namespace Opc.Types
{
    #region AggregateFilter Class
#if (!OPCUA_EXCLUDE_AggregateFilter)
    /// <summary>
    /// <para>
    /// A filter which defines an aggregation for history read operations.
    /// </para>
    /// </summary>
    public class AggregateFilter : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.AggregateFilter_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual DateTime StartTime { get; set; }

        /// <remarks />
        public virtual NodeId AggregateType { get; set; }

        /// <remarks />
        public virtual double ProcessingInterval { get; set; }

        /// <remarks />
        public virtual AggregateConfiguration AggregateConfiguration { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591

using System;


namespace Opc.Types
{
    #region AggregateFilterResult Class
#if (!OPCUA_EXCLUDE_AggregateFilterResult)
    /// <summary>
    /// Additional parameters returned when processing the aggregate filter.
    /// </summary>
    public class AggregateFilterResult : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.AggregateFilterResult_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual DateTime RevisedStartTime { get; set; }

        /// <remarks />
        public virtual double RevisedProcessingInterval { get; set; }

        /// <remarks />
        public virtual AggregateConfiguration RevisedAggregateConfiguration { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

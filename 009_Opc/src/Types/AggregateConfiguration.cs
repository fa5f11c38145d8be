#pragma warning disable 1591



namespace Opc.Types
{
    #region AggregateConfiguration Class
#if (!OPCUA_EXCLUDE_AggregateConfiguration)
    /// <summary>
    /// Parameters used to configure an aggregate calculation.
    /// </summary>
    public class AggregateConfiguration : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.Unspecified; }
        }

        #region Public Properties
        /// <remarks />
        public virtual bool UseSeverCapabilitiesDefaults { get; set; }

        /// <remarks />
        public virtual bool TreatUncertainAsBad { get; set; }

        /// <remarks />
        public virtual byte PercentDataBad { get; set; }

        /// <remarks />
        public virtual byte PercentDataGood { get; set; }

        /// <remarks />
        public virtual bool SteppedSlopedExtrapolation { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591



namespace Opc.Types
{
    #region TimeZoneDataType Class
#if (!OPCUA_EXCLUDE_TimeZoneDataType)
    /// <summary>
    /// <para>Describes a time zone.</para>
    /// </summary>
    public class TimeZoneDataType : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.TimeZoneDataType_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual short Offset { get; set; }

        /// <remarks />
        public virtual bool DaylightSavingInOffset { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

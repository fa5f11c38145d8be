#pragma warning disable 1591



namespace Opc.Types
{
    #region CompositeTestType Class
#if (!OPCUA_EXCLUDE_CompositeTestType)
    /// <summary>
    /// The test type with composite fields.
    /// </summary>
    public class CompositeTestType : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.CompositeTestType_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual ScalarTestType Field1 { get; set; }

        /// <remarks />
        public virtual ArrayTestType Field2 { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

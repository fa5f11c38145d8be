#pragma warning disable 1591

using System.Xml;


namespace Opc.Types
{
    #region XmlElement Class
#if (!OPCUA_EXCLUDE_XmlElement)
    /// <summary>
    /// <para>
    /// Represents an XML element.
    /// </para>
    /// </summary>
    public class XmlElement : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.XmlElement; }
        }

        #region Public Properties
        /// <remarks />
        public virtual string Value { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

#pragma warning disable 1591

using System;
using System.Xml;


namespace Opc.Types
{
    #region ScalarTestType Class
#if (!OPCUA_EXCLUDE_ScalarTestType)
    /// <summary>
    /// A test type with a scalar element for each primitive type.
    /// </summary>
    public class ScalarTestType : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return NodeIds.ScalarTestType_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual bool Boolean { get; set; }

        /// <remarks />
        public virtual sbyte SByte { get; set; }

        /// <remarks />
        public virtual byte Byte { get; set; }

        /// <remarks />
        public virtual short Int16 { get; set; }

        /// <remarks />
        public virtual ushort UInt16 { get; set; }

        /// <remarks />
        public virtual int Int32 { get; set; }

        /// <remarks />
        public virtual uint UInt32 { get; set; }

        /// <remarks />
        public virtual long Int64 { get; set; }

        /// <remarks />
        public virtual ulong UInt64 { get; set; }

        /// <remarks />
        public virtual float Float { get; set; }

        /// <remarks />
        public virtual double Double { get; set; }

        /// <remarks />
        public virtual string String { get; set; }

        /// <remarks />
        public virtual DateTime DateTime { get; set; }

        /// <remarks />
        public virtual System.Guid Guid { get; set; }

        /// <remarks />
        public virtual ByteString ByteString { get; set; }

        /// <remarks />
        public virtual XmlElement XmlElement { get; set; }

        /// <remarks />
        public virtual NodeId NodeId { get; set; }

        /// <remarks />
        public virtual ExpandedNodeId ExpandedNodeId { get; set; }

        /// <remarks />
        public virtual StatusCodes StatusCode { get; set; }

        /// <remarks />
        public virtual DiagnosticInfo DiagnosticInfo { get; set; }

        /// <remarks />
        public virtual QualifiedName QualifiedName { get; set; }

        /// <remarks />
        public virtual LocalizedText LocalizedText { get; set; }

        /// <remarks />
        public virtual ExtensionObject ExtensionObject { get; set; }

        /// <remarks />
        public virtual DataValue DataValue { get; set; }

        /// <remarks />
        public virtual EnumeratedTestType EnumeratedValue { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

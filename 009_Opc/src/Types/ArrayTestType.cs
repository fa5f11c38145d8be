#pragma warning disable 1591

using System;
using System.Xml;


namespace Opc.Types
{
    #region ArrayTestType Class
#if (!OPCUA_EXCLUDE_ArrayTestType)
    /// <summary>
    /// A test type with an array element for each primitive type.
    /// </summary>
    public class ArrayTestType : IOpcObject
    {
        public NodeIds BinaryEncodingId
        {
            get { return Opc.Types.NodeIds.ArrayTestType_Encoding_DefaultBinary; }
        }

        #region Public Properties
        /// <remarks />
        public virtual bool[] Booleans { get; set; }

        /// <remarks />
        public virtual sbyte[] SBytes { get; set; }

        /// <remarks />
        public virtual short[] Int16s { get; set; }

        /// <remarks />
        public virtual ushort[] UInt16s { get; set; }

        /// <remarks />
        public virtual int[] Int32s { get; set; }

        /// <remarks />
        public virtual uint[] UInt32s { get; set; }

        /// <remarks />
        public virtual long[] Int64s { get; set; }

        /// <remarks />
        public virtual ulong[] UInt64s { get; set; }

        /// <remarks />
        public virtual float[] Floats { get; set; }

        /// <remarks />
        public virtual double[] Doubles { get; set; }

        /// <remarks />
        public virtual string[] Strings { get; set; }

        /// <remarks />
        public virtual DateTime[] DateTimes { get; set; }

        /// <remarks />
        public virtual System.Guid[] Guids { get; set; }

        /// <remarks />
        public virtual ByteString[] ByteStrings { get; set; }

        /// <remarks />
        public virtual XmlElement[] XmlElements { get; set; }

        /// <remarks />
        public virtual NodeId[] NodeIds { get; set; }

        /// <remarks />
        public virtual ExpandedNodeId[] ExpandedNodeIds { get; set; }

        /// <remarks />
        public virtual StatusCodes[] StatusCodes { get; set; }

        /// <remarks />
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }

        /// <remarks />
        public virtual QualifiedName[] QualifiedNames { get; set; }

        /// <remarks />
        public virtual LocalizedText[] LocalizedTexts { get; set; }

        /// <remarks />
        public virtual ExtensionObject[] ExtensionObjects { get; set; }

        /// <remarks />
        public virtual DataValue[] DataValues { get; set; }

        /// <remarks />
        public virtual Variant[] Variants { get; set; }

        /// <remarks />
        public virtual EnumeratedTestType[] EnumeratedValues { get; set; }
        #endregion
        #region Private Fields
        #endregion
    }
#endif
    #endregion
}
#pragma warning restore 1591

/*
 * Holds the basic value types for an OPC-style protocol layer and how they move to and from XML
 * and binary. A Variant classifies any supported CLR value into a BuiltInType when it is built and
 * wraps IOpcObject values into ExtensionObject. DataValue pairs a Variant with a status and
 * timestamps. NodeId identifies a node by namespace and numeric or string identifier and
 * round-trips through an "ns=..;i=.." or "s=.." text form, which is also used for hashing,
 * ordering and XML. ExtensionObject carries an object, its type id and a delegate that writes it
 * as binary through Serialize. OpcException attaches a StatusCodes value to an exception.
 */
using System;
using Opc.Types;
using Opc.Serializing;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;
namespace Opc.Types
{
    /// <summary>
    /// A Variant value with a status code and source and server timestamps plus picosecond fields.
    /// BinaryEncodingId tells serializers which encoding id to use; all properties are virtual so
    /// subclasses can override them.
    /// </summary>
    public class DataValue : IOpcObject
    {

        public virtual Variant Value { get; set; }
        public virtual NodeIds BinaryEncodingId { get { return NodeIds.DataValue; } }
        public virtual StatusCodes StatusCode { get; set; }
        public virtual DateTime SourceTimestamp { get; set; }
        public virtual UInt16 SourcePicoseconds { get; set; }
        public virtual DateTime ServerTimestamp { get; set; }
        public virtual UInt16 ServerPicoseconds { get; set; }
        public DataValue() { }
        /// <summary>
        /// StatusCode defaults to Good when omitted; both picosecond fields stay zero.
        /// </summary>
        public DataValue(Variant value, DateTime server, DateTime source, StatusCodes code = StatusCodes.Good)
        {
            Value = value;
            ServerTimestamp = server;
            SourceTimestamp = source;
            StatusCode = code;
        }
        /// <summary>
        /// Only the server timestamp is stamped, with the current UTC time; SourceTimestamp stays
        /// default(DateTime) and StatusCode keeps the enum's zero value.
        /// </summary>
        public DataValue(Variant value)
        {
            Value = value;
            ServerTimestamp = DateTime.UtcNow;
        }
        /// <summary>
        /// Value stays null, so this describes a status-only result stamped with the current UTC
        /// server time.
        /// </summary>
        public DataValue(StatusCodes code)
        {
            ServerTimestamp = DateTime.UtcNow;
            StatusCode = code;
        }
    }
    /// <summary>
    /// The attribute makes the debugger step over this type's members instead of into them.
    /// </summary>
    [DebuggerStepThrough]
    public class NodeId : IOpcObject, IXmlSerializable, IComparable
    {
        public virtual NodeIds BinaryEncodingId { get { return NodeIds.NodeId; } }
        /// <summary>
        /// Namespace index of the id; 0 is the namespace of the well-known ids built from the enum
        /// constructors.
        /// </summary>
        public UInt16 Namespace { get; set; }
        /// <summary>
        /// The numeric identifier is stored signed; the UInt32 constructor casts into it.
        /// </summary>
        public int Numeric { get; set; }
        public string String { get; set; }
        public Guid Guid { get; set; }
        public ByteString ByteString { get; set; }
        /// <summary>
        /// True only when every identifier field is at its default: namespace 0, numeric 0, no
        /// string, no ByteString and an empty Guid.
        /// </summary>
        public bool IsNull { get { return Namespace == 0 && Numeric == 0 && String == null && ((ByteString) == null) && Guid == System.Guid.Empty; } }

        public NodeId() { }
        /// <summary>
        /// Narrows both ints with casts and forwards to the UInt32/UInt16 constructor.
        /// </summary>
        public NodeId(int i, int n)
            : this((UInt32)i, (UInt16)n)
        {
        }
        /// <summary>
        /// i goes through an int cast, so UInt32 values above Int32.MaxValue come out negative in
        /// Numeric.
        /// </summary>
        public NodeId(UInt32 i, UInt16 n)
        {
            Namespace = n;
            Numeric = (int)i;
        }
        /// <summary>
        /// String identifier; Numeric stays 0, so ToString emits the "s=" form.
        /// </summary>
        public NodeId(string s, int n)
        {
            Namespace = (UInt16)n;
            String = s;
        }
        /// <summary>
        /// Places a well-known id in namespace 0, using the enum's underlying number as the numeric
        /// identifier.
        /// </summary>
        public NodeId(NodeIds nodeid) : this((UInt32) nodeid, 0){ }
        /// <summary>
        /// Each of these enum overloads casts to NodeIds first, so the enum's number becomes the
        /// numeric identifier in namespace 0.
        /// </summary>
        public NodeId(ReferenceTypeIds nodeid)  : this((NodeIds)nodeid) { }
        public NodeId(ObjectIds nodeid) : this((NodeIds)nodeid) { }
        public NodeId(BuiltInType nodeid) : this((NodeIds)nodeid) { }
        public NodeId(VariableTypeIds nodeid) : this((NodeIds)nodeid) { }
        public NodeId(DataTypeIds nodeid) : this((NodeIds)nodeid) { }
        public NodeId(ObjectTypeIds nodeid) : this((NodeIds)nodeid) { }

        /// <summary>
        /// Parses an optional "ns=&lt;n&gt;;" prefix followed by "i=&lt;int&gt;" or
        /// "s=&lt;text&gt;". For example "ns=2;s=Motor.Speed" gives Namespace 2 and String
        /// "Motor.Speed", and "i=85" gives Namespace 0 and Numeric 85. Null or empty input returns
        /// null rather than throwing.
        /// </summary>
        public static NodeId Parse(string nodeid)
        {
            if (string.IsNullOrEmpty(nodeid))
            {
                return null;
            }
            NodeId id = new NodeId();
            ushort namespaceid = 0;
            if (nodeid.StartsWith("ns="))
            {
                // If no ';' follows the prefix, IndexOf returns -1 and the Substring below throws
                // ArgumentOutOfRangeException.
                int index = nodeid.IndexOf(";");
                // UInt16.Parse throws on a non-numeric or out-of-range namespace such as
                // "ns=70000;".
                namespaceid = UInt16.Parse(nodeid.Substring(3, index - 3));
                nodeid = nodeid.Substring(index + 1);
            }
            id.Namespace = namespaceid;
            if (nodeid.StartsWith("i="))
            {
                // int.Parse, so an identifier above Int32.MaxValue throws OverflowException here.
                int numeric = int.Parse(nodeid.Substring(2));
                id.Numeric = numeric;
            }
            else if (nodeid.StartsWith("s="))
            {
                // Everything after "s=" is kept verbatim, including further '=' or ';' characters.
                id.String = nodeid.Substring(2);
            }
            else
            {
                // Any other identifier prefix, for example a Guid or byte-string form, is rejected
                // here.
                throw new NotImplementedException("NodeId string not implementet yet");
            }
            return id;
        }
        /// <summary>
        /// Accepts only exact NodeId, ExpandedNodeId or boxed NodeIds arguments; any other type,
        /// including other subclasses, is unequal. Against NodeIds it compares namespace 0 and the
        /// number. Against ids it compares the five identifier fields, so ExpandedNodeId's
        /// NamespaceURI and ServerIndex never take part.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((obj == null) || ((obj.GetType() != typeof(NodeId)) && (obj.GetType() != typeof(ExpandedNodeId))
                && (obj.GetType() != typeof(NodeIds))))
            {
                return false;
            }
            if (obj is NodeIds)
            {
                if (Namespace != 0)
                {
                    return false;
                }
                NodeIds n1 = (NodeIds)obj;
                return Numeric == ((int)n1);
            }
            // This cast also covers ExpandedNodeId, because it derives from NodeId.
            NodeId id = (NodeId)obj;
            if (Namespace != id.Namespace)
            {
                return false;
            }
            if (Numeric != id.Numeric)
            {
                return false;
            }
            // object.Equals treats two null strings as equal and one null as unequal.
            if (!object.Equals(String, id.String))
            {
                return false;
            }
            if (!object.Equals(Guid, id.Guid))
            {
                return false;
            }
            // Null on both sides counts as equal; otherwise ByteString's own Equals decides.
            if (!object.Equals(ByteString, id.ByteString))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Hashes the text form, so ids that Equals matches produce the same text and the same
        /// hash. Ids whose text would be a ByteString or Guid form make ToString throw, and with it
        /// this method.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
        /// <summary>
        /// Lets code test an id against a well-known enum value directly; a null id or any non-zero
        /// namespace never matches. For example new NodeId(85, 0) == (NodeIds)85 is true.
        /// </summary>
        public static bool operator ==(NodeId a, NodeIds b)
        {
            if ((object)a == null || a.Namespace != 0)
            {
                return false;
            }
            return a.Numeric == ((int)b);
        }
        public static bool operator !=(NodeId a, NodeIds b)
        {
            return !(a == b);
        }
        /// <summary>
        /// The reference check makes two nulls equal before the null test below runs.
        /// </summary>
        public static bool operator ==(NodeId a, NodeId b)
        {
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }
            if (((object)a == null) || (((object)b) == null))
            {
                return false;
            }
            return a.Equals(b);
        }
        public static bool operator !=(NodeId a, NodeId b)
        {
            return !(a == b);
        }
        /// <summary>
        /// Builds the text that Parse reads back. The "ns=" prefix appears only for a non-zero
        /// namespace, and the first set identifier wins in the order positive Numeric, ByteString,
        /// String, Guid. Namespace 3 with String "Pump" gives "ns=3;s=Pump", and a null id gives
        /// "i=0".
        /// </summary>
        public override string ToString()
        {
            string s = "";
            if (Namespace > 0)
            {
                s = "ns=" + Namespace + ";";
            }
            if (Numeric > 0)
            {
                s = s + "i=" + Numeric;
            }
            else if (ByteString != null)
            {
                throw new NotImplementedException();
            }
            else if (String != null)
            {
                s = s + "s=" + String;
            }
            else if (Guid != System.Guid.Empty)
            {
                throw new NotImplementedException();
            }
            else
            {
                s += "i=0";
            }

            return s;
        }
        /// <summary>
        /// Returning null is what IXmlSerializable implementations normally do; no schema is
        /// offered.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Reads the element's text and consumes its end tag, then copies every identifier field
        /// from the parsed id. The text must be a non-empty form that Parse accepts.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            string str = reader.ReadString();
            reader.ReadEndElement();
            NodeId n = Parse(str);
            ByteString = n.ByteString;
            Guid = n.Guid;
            Namespace = n.Namespace;
            Numeric = n.Numeric;
            String = n.String;

        }
        /// <summary>
        /// Writes only the ToString text as element content, which is the form ReadXml parses.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteString(ToString());
        }
        /// <summary>
        /// Orders ids by comparing their text forms as strings, not numerically. For example "i=10"
        /// sorts before "i=9" because '1' precedes '9'. obj must be non-null.
        /// </summary>
        public int CompareTo(object obj)
        {
            return ToString().CompareTo(obj.ToString());
        }
    }
    /// <summary>
    /// A NodeId with an extra namespace URI and server index; it reports its own encoding id.
    /// </summary>
    public class ExpandedNodeId : NodeId
    {
        public override NodeIds BinaryEncodingId { get { return NodeIds.ExpandedNodeId; } }
        public string NamespaceURI { get; set; }
        public UInt32 ServerIndex { get; set; }

        public ExpandedNodeId() { }
        /// <summary>
        /// Copies only the identifier fields; NamespaceURI and ServerIndex stay at their defaults
        /// and nodeId must be non-null.
        /// </summary>
        public ExpandedNodeId(NodeId nodeId)
        {
            ByteString = nodeId.ByteString;
            Guid = nodeId.Guid;
            Namespace = nodeId.Namespace;
            Numeric = nodeId.Numeric;
            String = nodeId.String;
        }
    }
    /// <summary>
    /// Holds one value of a supported type, or an array of them, along with its BuiltInType tag.
    /// The tag is fixed by the constructor or by ReadXml and is not recomputed if the value
    /// changes.
    /// </summary>
    public class Variant : IOpcObject, IConvertible, IXmlSerializable
    {


        /// <summary>
        /// Set by the constructors or ReadXml; for enums it is Int32 even though the stored value
        /// stays an enum.
        /// </summary>
        BuiltInType m_VariantType;
        /// <summary>
        /// True exactly when the stored value is an array; it drives ArrayLength and the
        /// element-wise Equals.
        /// </summary>
        bool m_ArrayLengthSpecified;
        /// <summary>
        /// The raw value, except that IOpcObject values are replaced by ExtensionObject wrappers.
        /// </summary>
        object m_value;

        public NodeIds BinaryEncodingId { get { return NodeIds.Variant; } }
        public BuiltInType VariantType { get { return m_VariantType; } }
        /// <summary>
        /// ArrayDimensions is set independently of the value and is not checked against it.
        /// </summary>
        public bool ArrayDimensionsSpecified { get { return (ArrayDimensions != null); } }
        public bool ArrayLengthSpecified { get { return m_ArrayLengthSpecified; } }
        public Int32[] ArrayDimensions { get; set; }
        public bool IsNull { get { return m_value == null; } }
        /// <summary>
        /// Returns -1 for a scalar or null value, otherwise the stored array's Length; a 3-element
        /// int[] gives 3.
        /// </summary>
        public Int32 ArrayLength
        {
            get
            {
                if (!ArrayLengthSpecified || IsNull)
                {
                    return -1;
                }
                return ((Array)m_value).Length;
            }
        }
        /// <summary>
        /// Leaves a null value with the enum's default tag; ReadXml fills in the real state
        /// afterwards.
        /// </summary>
        private Variant() { }
        
        /// <summary>
        /// The explicit type is used only when value is null; otherwise the type inferred from the
        /// value wins. new Variant(null, BuiltInType.String) is a null value tagged String.
        /// </summary>
        public Variant(object value, BuiltInType type) : this(value)
        {
            if (value == null)
            {
                m_VariantType = type;
            }
        }

        /// <summary>
        /// Maps the value's exact CLR type to a BuiltInType, trying the explicit list before the
        /// IOpcObject and enum fallbacks. DataValue, NodeId and the other listed types match their
        /// own entries first, so they are stored as-is and not wrapped. A null value gives a Null
        /// tag.
        /// </summary>
        public Variant(object value)
        {
            if(value == null)
            {
                m_VariantType = BuiltInType.Null;
                m_value = null;
                return;
            }
            Type type = value.GetType();
            m_value = value;
            // Arrays get the same mapping as scalars, keyed on the array type.
            if (type.IsArray)
            {
                m_ArrayLengthSpecified = true;
                if (type == typeof(bool[]))
                    m_VariantType = BuiltInType.Boolean;
                else if (type == typeof(byte[]))
                    m_VariantType = BuiltInType.Byte;
                else if (type == typeof(ByteString[]))
                    m_VariantType = BuiltInType.ByteString;
                else if (type == typeof(DataValue[]))
                    m_VariantType = BuiltInType.DataValue;
                else if (type == typeof(DateTime[]))
                    m_VariantType = BuiltInType.DateTime;
                else if (type == typeof(DiagnosticInfo[]))
                    m_VariantType = BuiltInType.DiagnosticInfo;
                else if (type == typeof(double[]))
                    m_VariantType = BuiltInType.Double;
                else if (type == typeof(ExpandedNodeId[]))
                    m_VariantType = BuiltInType.ExpandedNodeId;
                else if (type == typeof(ExtensionObject[]))
                    m_VariantType = BuiltInType.ExtensionObject;
                else if (type == typeof(float[]))
                    m_VariantType = BuiltInType.Float;
                else if (type == typeof(Guid[]))
                    m_VariantType = BuiltInType.Guid;
                else if (type == typeof(Int16[]))
                    m_VariantType = BuiltInType.Int16;
                else if (type == typeof(Int32[]))
                    m_VariantType = BuiltInType.Int32;
                else if (type == typeof(Int64[]))
                    m_VariantType = BuiltInType.Int64;
                else if (type == typeof(LocalizedText[]))
                    m_VariantType = BuiltInType.LocalizedText;
                else if (type == typeof(NodeId[]))
                    m_VariantType = BuiltInType.NodeId;
                else if (type == typeof(QualifiedName[]))
                    m_VariantType = BuiltInType.QualifiedName;
                else if (type == typeof(SByte[]))
                    m_VariantType = BuiltInType.SByte;
                else if (type == typeof(StatusCodes[]))
                    m_VariantType = BuiltInType.StatusCode;
                else if (type == typeof(string[]))
                    m_VariantType = BuiltInType.String;
                else if (type == typeof(UInt16[]))
                    m_VariantType = BuiltInType.UInt16;
                else if (type == typeof(UInt32[]))
                    m_VariantType = BuiltInType.UInt32;
                else if (type == typeof(UInt64[]))
                    m_VariantType = BuiltInType.UInt64;
                else if (type == typeof(XmlElement[]))
                    m_VariantType = BuiltInType.XmlElement;
                else if (value is IOpcObject[])
                {
                    // Replaces the stored array with a new ExtensionObject[] holding one wrapper
                    // per element, so ConvertToObject returns the wrappers and not the original
                    // array.
                    m_VariantType = BuiltInType.ExtensionObject;
                    m_value = new ExtensionObject[((Array)value).Length];
                    for(int i = 0; i < ((Array)value).Length; i++)
                    {
                        ((Array)m_value).SetValue(new ExtensionObject(((IOpcObject[])value)[i]), i);
                    }
                }
                else if(value is Enum[] || type.GetElementType().IsEnum)
                {
                    // Enum arrays are kept unchanged but tagged Int32.
                    m_VariantType = BuiltInType.Int32;
                }
                else
                {
                    // Any other array type is rejected with a plain Exception naming the type.
                    throw new Exception("This type (" + type.Name + ") is not supported in variant");
                }

            }
            else
            {
                // Scalar path: the same order as the array branch, so listed types are matched
                // before the IOpcObject and enum fallbacks.
                if (type == typeof(bool))
                    m_VariantType = BuiltInType.Boolean;
                else if (type == typeof(byte))
                    m_VariantType = BuiltInType.Byte;
                else if (type == typeof(ByteString))
                    m_VariantType = BuiltInType.ByteString;
                else if (type == typeof(DataValue))
                    m_VariantType = BuiltInType.DataValue;
                else if (type == typeof(DateTime))
                    m_VariantType = BuiltInType.DateTime;
                else if (type == typeof(DiagnosticInfo))
                    m_VariantType = BuiltInType.DiagnosticInfo;
                else if (type == typeof(double))
                    m_VariantType = BuiltInType.Double;
                else if (type == typeof(ExpandedNodeId))
                    m_VariantType = BuiltInType.ExpandedNodeId;
                else if (type == typeof(ExtensionObject))
                    m_VariantType = BuiltInType.ExtensionObject;
                else if (type == typeof(float))
                    m_VariantType = BuiltInType.Float;
                else if (type == typeof(Guid))
                    m_VariantType = BuiltInType.Guid;
                else if (type == typeof(Int16))
                    m_VariantType = BuiltInType.Int16;
                else if (type == typeof(Int32))
                    m_VariantType = BuiltInType.Int32;
                else if (type == typeof(Int64))
                    m_VariantType = BuiltInType.Int64;
                else if (type == typeof(LocalizedText))
                    m_VariantType = BuiltInType.LocalizedText;
                else if (type == typeof(NodeId))
                    m_VariantType = BuiltInType.NodeId;
                else if (type == typeof(QualifiedName))
                    m_VariantType = BuiltInType.QualifiedName;
                else if (type == typeof(SByte))
                    m_VariantType = BuiltInType.SByte;
                else if (type == typeof(StatusCodes))
                    m_VariantType = BuiltInType.StatusCode;
                else if (type == typeof(string))
                    m_VariantType = BuiltInType.String;
                else if (type == typeof(UInt16))
                    m_VariantType = BuiltInType.UInt16;
                else if (type == typeof(UInt32))
                    m_VariantType = BuiltInType.UInt32;
                else if (type == typeof(UInt64))
                    m_VariantType = BuiltInType.UInt64;
                else if (type == typeof(XmlElement))
                    m_VariantType = BuiltInType.XmlElement;
                else if (value is IOpcObject)
                {
                    // Unlisted IOpcObject values are stored wrapped, with a type id taken from
                    // their BinaryEncodingId.
                    m_VariantType = BuiltInType.ExtensionObject;
                    m_value = new ExtensionObject((IOpcObject)value);
                }
                else if (value is Enum)
                {
                    // The enum value itself is kept; the Convert-based ToInt32 can read it as a
                    // number.
                    m_VariantType = BuiltInType.Int32;
                }
                else
                {
                    throw new Exception("This type (" + type.Name + ") is not supported in variant");
                }
            }
        }
        /// <summary>
        /// Equal only to another exact Variant with the same tag and the same ArrayLength. Arrays
        /// are then compared element by element with each element's Equals, and scalars with the
        /// value's Equals. ArrayDimensions is not compared. Two Variants built from new int[] { 1,
        /// 2 } are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != typeof(Variant))
            {
                return false;
            }
            Variant v = (Variant)obj;
            if (v.VariantType != VariantType)
            {
                return false;
            }
            if (v.ArrayLength != ArrayLength)
            {
                return false;
            }
            // Two null values with matching tags are equal.
            if (v.m_value == null && m_value == null)
            {
                return true;
            }
            if (v.m_value == null || m_value == null)
            {
                return false;
            }
            // ArrayLength was already found equal, so indexing both arrays up to it stays in
            // range.
            if (ArrayLengthSpecified)
            {
                for (int i = 0; i < ArrayLength; i++)
                {
                    object obj1 = ((Array)m_value).GetValue(i);
                    object obj2 = ((Array)v.m_value).GetValue(i);

                    if (obj1 == null && obj2 == null)
                    {
                        continue;
                    }
                    else if (obj1 == null || obj2 == null)
                    {
                        return false;
                    }
                    else if (!obj1.Equals(obj2))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return m_value.Equals(v.m_value);
            }
        }
        public static bool operator ==(Variant a, Variant b)
        {
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }
            if (((object)a == null) || (((object)b) == null))
            {
                return false;
            }
            return a.Equals(b);
        }
        public static bool operator !=(Variant a, Variant b)
        {
            return !(a == b);
        }
        /// <summary>
        /// Uses the reference-based hash from object, so it is not derived from the value that
        /// Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Goes through Convert.ToString, which gives an empty string for a null value.
        /// </summary>
        public override string ToString()
        {
            return ToString(null);
        }
        /// <summary>
        /// Returns the stored value as held, so wrapped IOpcObjects come back as ExtensionObject.
        /// </summary>
        public object ConvertToObject()
        {
            return m_value;
        }
        /// <summary>
        /// The value-type operators return a default for a null Variant and otherwise convert
        /// through Convert, which throws on values it cannot convert. The reference-type operators
        /// return null, or Guid.Empty or Good, when the stored value is of another type. They read
        /// v.m_value directly, so v must be non-null.
        /// </summary>
        public static explicit operator Boolean(Variant v) { if (v == null) { return false; } return v.ToBoolean(null); }
        public static explicit operator Byte(Variant v) { if (v == null) { return 0; } return v.ToByte(null); }
        public static explicit operator ByteString(Variant v) { if (!(v.m_value is ByteString)) { return null; } return (ByteString)v.m_value; }
        public static explicit operator DataValue(Variant v) { if (!(v.m_value is DataValue)) { return null; } return (DataValue)v.m_value; }
        public static explicit operator DateTime(Variant v) { if (v == null) { return DateTime.MinValue; } return v.ToDateTime(null); }
        public static explicit operator DiagnosticInfo(Variant v) { if (!(v.m_value is DiagnosticInfo)) { return null; } return (DiagnosticInfo)v.m_value; }
        public static explicit operator double(Variant v) { if (v == null) { return 0; } return v.ToDouble(null); }
        public static explicit operator Enum(Variant v) { if (!(v.m_value is Enum)) { return null; } return (Enum)v.m_value; }
        public static explicit operator ExpandedNodeId(Variant v) { if (!(v.m_value is ExpandedNodeId)) { return null; } return (ExpandedNodeId)v.m_value; }
        public static explicit operator ExtensionObject(Variant v) { if (!(v.m_value is ExtensionObject)) { return null; } return (ExtensionObject)v.m_value; }
        public static explicit operator float(Variant v) { if (v == null) { return 0; } return v.ToSingle(null); }
        public static explicit operator Guid(Variant v) { if (!(v.m_value is Guid)) { return Guid.Empty; } return (Guid)v.m_value; }
        public static explicit operator Int16(Variant v) { if (v == null) { return 0; } return v.ToInt16(null); }
        public static explicit operator Int32(Variant v) { if (v == null) { return 0; } return v.ToInt32(null); }
        public static explicit operator Int64(Variant v) { if (v == null) { return 0; } return v.ToInt64(null); }
        public static explicit operator LocalizedText(Variant v) { if (!(v.m_value is LocalizedText)) { return null; } return (LocalizedText)v.m_value; }
        /// <summary>
        /// The is test also accepts an ExpandedNodeId, which is returned as its NodeId base.
        /// </summary>
        public static explicit operator NodeId(Variant v) { if (!(v.m_value is NodeId)) { return null; } return (NodeId)v.m_value; }
        public static explicit operator QualifiedName(Variant v) { if (!(v.m_value is QualifiedName)) { return null; } return (QualifiedName)v.m_value; }
        public static explicit operator sbyte(Variant v) { if (v == null) { return 0; } return v.ToSByte(null); }
        /// <summary>
        /// A value of any other type reads as Good, not as an error.
        /// </summary>
        public static explicit operator StatusCodes(Variant v) { if (!(v.m_value is StatusCodes)) { return StatusCodes.Good; } return (StatusCodes)v.m_value; }
        /// <summary>
        /// Formats any stored value through Convert.ToString, not only strings; for example an int
        /// 5 gives "5".
        /// </summary>
        public static explicit operator string(Variant v) { if (v == null) { return null; } return v.ToString(null); }
        public static explicit operator UInt16(Variant v) { if (v == null) { return 0; } return v.ToUInt16(null); }
        public static explicit operator UInt32(Variant v) { if (v == null) { return 0; } return v.ToUInt32(null); }
        public static explicit operator UInt64(Variant v) { if (v == null) { return 0; } return v.ToUInt64(null); }
        public static explicit operator XmlElement(Variant v) { if (!(v.m_value is XmlElement)) { return null; } return (XmlElement)v.m_value; }

        /// <summary>
        /// The array operators cast the stored value directly: a null value gives null, and a
        /// stored array of another type throws InvalidCastException. Arrays of unlisted IOpcObjects
        /// are stored as ExtensionObject[] and must be read back with that operator.
        /// </summary>
        public static explicit operator Boolean[](Variant v) { return ((Boolean[])v.m_value); }
        public static explicit operator Byte[](Variant v) { return ((Byte[])v.m_value); }
        public static explicit operator ByteString[](Variant v) { return ((ByteString[])v.m_value); }
        public static explicit operator DataValue[](Variant v) { return ((DataValue[])v.m_value); }
        public static explicit operator DateTime[](Variant v) { return ((DateTime[])v.m_value); }
        public static explicit operator DiagnosticInfo[](Variant v) { return ((DiagnosticInfo[])v.m_value); }
        public static explicit operator double[](Variant v) { return ((double[])v.m_value); }
        public static explicit operator Enum[](Variant v) { return ((Enum[])v.m_value); }
        public static explicit operator ExpandedNodeId[](Variant v) { return ((ExpandedNodeId[])v.m_value); }
        public static explicit operator ExtensionObject[](Variant v) { return ((ExtensionObject[])v.m_value); }
        public static explicit operator float[](Variant v) { return ((float[])v.m_value); }
        public static explicit operator Guid[](Variant v) { return ((Guid[])v.m_value); }
        public static explicit operator Int16[](Variant v) { return ((Int16[])v.m_value); }
        public static explicit operator Int32[](Variant v) { return ((Int32[])v.m_value); }
        public static explicit operator Int64[](Variant v) { return ((Int64[])v.m_value); }
        public static explicit operator LocalizedText[](Variant v) { return ((LocalizedText[])v.m_value); }
        public static explicit operator NodeId[](Variant v) { return ((NodeId[])v.m_value); }
        public static explicit operator QualifiedName[](Variant v) { return ((QualifiedName[])v.m_value); }
        public static explicit operator sbyte[](Variant v) { return ((sbyte[])v.m_value); }
        public static explicit operator StatusCodes[](Variant v) { return ((StatusCodes[])v.m_value); }
        public static explicit operator string[](Variant v) { return ((string[])v.m_value); }
        public static explicit operator UInt16[](Variant v) { return ((UInt16[])v.m_value); }
        public static explicit operator UInt32[](Variant v) { return ((UInt32[])v.m_value); }
        public static explicit operator UInt64[](Variant v) { return ((UInt64[])v.m_value); }
        public static explicit operator XmlElement[](Variant v) { return ((XmlElement[])v.m_value); }

        /// <summary>
        /// A null value reports the type code of void; otherwise the stored value's CLR type is
        /// used, and an enum reports its underlying integer type's code.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            if (m_value == null)
            {
                return Type.GetTypeCode(typeof(void));
            }
            else
            {
                return Type.GetTypeCode(m_value.GetType());
            }
        }
        /// <summary>
        /// Each To* method hands the raw value to the matching Convert method. A null value gives
        /// that method's default, such as false, 0 or DateTime.MinValue, and a value that is not
        /// IConvertible throws InvalidCastException.
        /// </summary>
        public Boolean ToBoolean(IFormatProvider provider = null)
        {
            return Convert.ToBoolean(m_value, provider);
        }
        public Byte ToByte(IFormatProvider provider = null)
        {
            return Convert.ToByte(m_value, provider);
        }
        public char ToChar(IFormatProvider provider = null)
        {
            return Convert.ToChar(m_value, provider);
        }
        public DateTime ToDateTime(IFormatProvider provider = null)
        {
            return Convert.ToDateTime(m_value, provider);
        }
        public Decimal ToDecimal(IFormatProvider provider = null)
        {
            return Convert.ToDecimal(m_value, provider);
        }
        public Double ToDouble(IFormatProvider provider = null)
        {
            return Convert.ToDouble(m_value, provider);
        }
        public Int16 ToInt16(IFormatProvider provider = null)
        {
            return Convert.ToInt16(m_value, provider);
        }
        public Int32 ToInt32(IFormatProvider provider = null)
        {
            return Convert.ToInt32(m_value, provider);
        }
        public Int64 ToInt64(IFormatProvider provider = null)
        {
            return Convert.ToInt64(m_value, provider);
        }
        public SByte ToSByte(IFormatProvider provider = null)
        {
            return Convert.ToSByte(m_value, provider);
        }
        public Single ToSingle(IFormatProvider provider = null)
        {
            return Convert.ToSingle(m_value, provider);
        }
        public string ToString(IFormatProvider provider = null)
        {
            return Convert.ToString(m_value, provider);
        }
        /// <summary>
        /// Through ChangeType, a value that is already a ByteString or null comes back as-is; other
        /// values must be convertible or it throws.
        /// </summary>
        public ByteString ToByteString(IFormatProvider provider = null)
        {
            return (ByteString)ToType(typeof(ByteString), provider);
        }
        /// <summary>
        /// This and every other To* method ignore the tag and work on the stored CLR value.
        /// </summary>
        public object ToType(Type conversionType, IFormatProvider provider = null)
        {
            return Convert.ChangeType(m_value, conversionType, provider);
        }
        public UInt16 ToUInt16(IFormatProvider provider = null)
        {
            return Convert.ToUInt16(m_value, provider);
        }
        public UInt32 ToUInt32(IFormatProvider provider = null)
        {
            return Convert.ToUInt32(m_value, provider);
        }
        public UInt64 ToUInt64(IFormatProvider provider = null)
        {
            return Convert.ToUInt64(m_value, provider);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the reader on the wrapper element the XmlSerializer opens around this object,
        /// with the inner Variant element that WriteXml wrote next. It reads the Type and
        /// VariantType attributes, deserializes the payload if there is one, and then consumes both
        /// end tags.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.Read();
            if (reader.Name != "Variant")
            {
                throw new Exception("This is not a variant");
            }
            // The Type attribute names the CLR type and must pass the supported-type check before
            // any deserializer is built from it.
            Type type = ResolveValueType(reader.GetAttribute("Type"));
            m_value = null;
            m_ArrayLengthSpecified = type.IsArray;
            // Enum.Parse throws if VariantType is missing or names no member of BuiltInType.
            m_VariantType = (BuiltInType)Enum.Parse(typeof(BuiltInType), reader.GetAttribute("VariantType"));
            if (type != typeof(void))
            {
                reader.ReadStartElement();
                XmlSerializer serializer = new XmlSerializer(type);
                m_value = serializer.Deserialize(reader);
                reader.ReadEndElement();
            }
            else
            {
                // typeof(void) marks a null value; Skip consumes the whole Variant element,
                // including its end tag.
                reader.Skip();
            }
            // Consumes the end tag of the outer wrapper element in both branches.
            reader.ReadEndElement();

        }

        /// <summary>
        /// Looks the name up with Type.GetType and then in each loaded assembly, since WriteXml
        /// stores only FullName. It then requires void, an enum, an IOpcObject or a listed type,
        /// checking arrays by element type. Anything else, including an empty or unknown name,
        /// throws.
        /// </summary>
        private static Type ResolveValueType(string name)
        {
            Type type = string.IsNullOrEmpty(name) ? null : Type.GetType(name);
            if (type == null && !string.IsNullOrEmpty(name))
            {
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(name);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            // void is allowed because WriteXml uses it for a null value.
            if (type == typeof(void))
            {
                return type;
            }
            // The same scalar types the constructor maps explicitly; enums and IOpcObjects are
            // accepted by the separate tests below.
            Type[] supported = { typeof(bool), typeof(byte), typeof(ByteString), typeof(DataValue), typeof(DateTime),
                typeof(DiagnosticInfo), typeof(double), typeof(ExpandedNodeId), typeof(ExtensionObject), typeof(float),
                typeof(Guid), typeof(Int16), typeof(Int32), typeof(Int64), typeof(LocalizedText), typeof(NodeId),
                typeof(QualifiedName), typeof(SByte), typeof(StatusCodes), typeof(string), typeof(UInt16),
                typeof(UInt32), typeof(UInt64), typeof(XmlElement) };
            // For arrays the check applies to the element type, so "System.Int32[]" passes via
            // Int32.
            Type element = (type != null && type.IsArray) ? type.GetElementType() : type;
            if (element != null && (element.IsEnum || typeof(IOpcObject).IsAssignableFrom(element) || Array.IndexOf(supported, element) >= 0))
            {
                return type;
            }
            throw new Exception("This type (" + name + ") is not supported in variant");
        }

        /// <summary>
        /// Writes a Variant element whose Type attribute is the value's full CLR type name, or
        /// void's for null, and whose VariantType attribute is the tag name, then serializes the
        /// value with a serializer for that runtime type. An int 5 gives Type="System.Int32",
        /// VariantType="Int32" and an int child element holding 5.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            Type type = m_value != null ? m_value.GetType() : typeof(void);
            writer.WriteStartElement("Variant");
            writer.WriteAttributeString("Type", type.FullName);
            writer.WriteAttributeString("VariantType", m_VariantType.ToString());
            if (m_value != null)
            {
                XmlSerializer serializer = new XmlSerializer(type);
                serializer.Serialize(writer, m_value);
            }
            writer.WriteEndElement();
        }
    }
    /// <summary>
    /// A name with a namespace index; ToString returns only the name.
    /// </summary>
    public class QualifiedName : IOpcObject
    {
        public NodeIds BinaryEncodingId { get { return NodeIds.QualifiedName; } }
        public virtual UInt16 NamespaceIndex { get; set; }
        public virtual string Name { get; set; }
        public QualifiedName() { }
        public QualifiedName(string text) { Name = text; }
        public QualifiedName(string text, UInt16 namespace_index) { Name = text; NamespaceIndex = namespace_index; }

        /// <summary>
        /// A plain string converts with namespace index 0.
        /// </summary>
        public static implicit operator QualifiedName(string str) { return new QualifiedName(str); }
        public override string ToString() { return Name; }
    }

    /// <summary>
    /// Text with an optional locale; ToString returns only the text.
    /// </summary>
    public class LocalizedText : IOpcObject
    {
        public NodeIds BinaryEncodingId { get { return NodeIds.LocalizedText; } }
        public virtual string Locale { get; set; }
        public virtual string Text { get; set; }
        public LocalizedText() { }
        public LocalizedText(string text) { Text = text; }
        public LocalizedText(string text, string locale) { Text = text; Locale = locale; }

        /// <summary>
        /// Converting from a string leaves Locale null.
        /// </summary>
        public static implicit operator LocalizedText(string str) { return new LocalizedText(str); }
        /// <summary>
        /// Converting back drops the locale, and a null LocalizedText gives null.
        /// </summary>
        public static implicit operator string(LocalizedText str) { if (str == null) { return null; } return str.Text; }

        public override string ToString() { return Text; }
    }

    /// <summary>
    /// Pairs an arbitrary payload with a type id and a delegate that writes the payload as binary.
    /// Variant uses it to carry IOpcObject values that have no BuiltInType of their own.
    /// </summary>
    public class ExtensionObject : IOpcObject, IXmlSerializable
    {
        /// <summary>
        /// Writes obj's binary form to stream.
        /// </summary>
        public delegate void EncodeHandler(object obj, Stream stream);

        /// <summary>
        /// The payload: an IOpcObject, a ByteString, or whatever a caller passes with its own
        /// encoder.
        /// </summary>
        private object m_object;
        private ExpandedNodeId m_typeId;
        /// <summary>
        /// Chosen at construction, or by ReadXml; Encode always goes through this delegate.
        /// </summary>
        private EncodeHandler m_encodeFunction;

        public NodeIds BinaryEncodingId { get { return NodeIds.ExtensionObject; } }
        public ExpandedNodeId TypeId { get { return m_typeId; } }

        /// <summary>
        /// Used by XML deserialization. It starts with an empty type id and the IOpcObject encoder;
        /// ReadXml sets the ByteString encoder for a ByteString.
        /// </summary>
        private ExtensionObject()
        {
            m_typeId = new ExpandedNodeId();
            m_encodeFunction = EncodeIOpcObject;
        }
        /// <summary>
        /// The type id is the object's BinaryEncodingId as a numeric id in namespace 0; a null
        /// object gets an empty type id.
        /// </summary>
        public ExtensionObject(IOpcObject obj)
        {
            m_object = obj;
            if (m_object == null)
            {
                m_typeId = new ExpandedNodeId();
            }
            else
            {
                m_typeId = new ExpandedNodeId(new NodeId((int)obj.BinaryEncodingId, (UInt16)0));
            }
            m_encodeFunction = EncodeIOpcObject;
        }
        /// <summary>
        /// Lets a caller supply both the type id and the encoder for a payload of any type.
        /// </summary>
        public ExtensionObject(object obj, ExpandedNodeId typeId, EncodeHandler encodeFunction)
        {
            m_object = obj;
            m_typeId = typeId;
            m_encodeFunction = encodeFunction;
        }
        /// <summary>
        /// Raw byte payloads are written by EncodeByteString.
        /// </summary>
        public ExtensionObject(ByteString obj, ExpandedNodeId typeId)
        {
            m_object = obj;
            m_typeId = typeId;
            m_encodeFunction = EncodeByteString;
        }

        /// <summary>
        /// Writes the first Length items of String one at a time through Serialize.EncodeByte, with
        /// no length prefix; a null ByteString or a null String writes nothing.
        /// </summary>
        private static void EncodeByteString(object obj, Stream stream)
        {
            ByteString str = obj as ByteString;
            if (str != null && str.String != null)
            {
                for (int i = 0; i < str.Length; i++)
                {
                    Serialize.EncodeByte(str.String[i], stream);
                }
            }
        }
        /// <summary>
        /// Delegates to Serialize.Encode, keyed on the object's own BinaryEncodingId; the payload
        /// must be an IOpcObject.
        /// </summary>
        private static void EncodeIOpcObject(object obj, Stream stream)
        {
            IOpcObject o = (IOpcObject)obj;
            Serialize.Encode(o.BinaryEncodingId, o, stream);
        }

        /// <summary>
        /// Writes into buffer starting at offset through a MemoryStream over the rest of the array,
        /// then advances offset by the bytes written. For example offset 10 and 6 bytes written
        /// leave offset at 16. The stream cannot grow, so writing past the buffer's end throws.
        /// </summary>
        public void Encode(byte[] buffer, ref int offset)
        {
            MemoryStream stream = new MemoryStream(buffer, offset, buffer.Length - offset);
            m_encodeFunction(m_object, stream);
            offset += (int)stream.Position;
        }
        public void Encode(Stream stream)
        {
            m_encodeFunction(m_object, stream);
        }

        /// <summary>
        /// Returns the payload as stored, without unwrapping.
        /// </summary>
        public object GetObject()
        {
            return m_object;
        }
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the TypeId and Type attributes from the current element, then deserializes its
        /// single child with a serializer for the resolved type. A ByteString payload switches the
        /// encoder; a void type skips the whole element.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            string typeString = reader.GetAttribute("TypeId");
            if (!string.IsNullOrEmpty(typeString))
            {
                // The parsed text is copied into an ExpandedNodeId; without the attribute the type
                // id stays as the constructor set it.
                m_typeId = new ExpandedNodeId(NodeId.Parse(typeString));
            }
            Type type = ResolveObjectType(reader.GetAttribute("Type"));
            if (type != typeof(void))
            {
                reader.ReadStartElement();
                XmlSerializer serializer = new XmlSerializer(type);
                m_object = serializer.Deserialize(reader);
                if (m_object is ByteString)
                {
                    m_encodeFunction = EncodeByteString;
                }
                reader.ReadEndElement();
            }
            else
            {
                reader.Skip();
            }
        }

        /// <summary>
        /// Uses only Type.GetType, with no search of loaded assemblies. Void, IOpcObject types,
        /// ByteString and arrays of these pass; anything else, including an empty or unresolved
        /// name, throws.
        /// </summary>
        private static Type ResolveObjectType(string name)
        {
            Type type = string.IsNullOrEmpty(name) ? null : Type.GetType(name);
            if (type == typeof(void))
            {
                return type;
            }
            Type element = (type != null && type.IsArray) ? type.GetElementType() : type;
            if (element != null && (typeof(IOpcObject).IsAssignableFrom(element) || element == typeof(ByteString)))
            {
                return type;
            }
            throw new Exception("This type (" + name + ") is not supported in extension object");
        }

        /// <summary>
        /// Writes TypeId and Type as attributes on the element already open, then the payload as
        /// its child; ReadXml reads the same layout. A null payload writes void's type name and no
        /// child.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("TypeId", m_typeId != null ? m_typeId.ToString() : "");
            writer.WriteAttributeString("Type", m_object != null ? m_object.GetType().FullName : typeof(void).FullName);
            if (m_object != null)
            {
                XmlSerializer serializer = new XmlSerializer(m_object.GetType());
                serializer.Serialize(writer, m_object);
            }
        }

        /// <summary>
        /// Requires equal type ids and payloads of the same runtime type. Arrays are then compared
        /// element by element with object.Equals, and other payloads with object.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is ExtensionObject))
            {
                return false;
            }
            ExtensionObject o = (ExtensionObject)obj;
            // The fields are ExpandedNodeId, so this uses NodeId's operator, which compares only
            // the identifier fields and treats two nulls as equal.
            if (o.m_typeId != m_typeId)
            {
                return false;
            }
            if (o.m_object == null && m_object == null)
            {
                return true;
            }
            else if (m_object == null || o.m_object == null)
            {
                return false;
            }
            if (m_object.GetType() != o.m_object.GetType())
            {
                return false;
            }
            if (m_object.GetType().IsArray)
            {
                Array a = (Array)m_object;
                Array b = (Array)o.m_object;
                if (a.Length != b.Length)
                {
                    return false;
                }
                for (int i = 0; i < a.Length; i++)
                {
                    if (!object.Equals(a.GetValue(i), b.GetValue(i)))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return object.Equals(m_object, o.m_object);
            }
        }

        /// <summary>
        /// Null payloads hash to 0; otherwise the payload's own hash is used, so the type id does
        /// not affect the hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (m_object == null)
            {
                return 0;
            }
            return m_object.GetHashCode();
        }
    }

    /// <summary>
    /// An exception carrying the StatusCodes value that describes the failure, stored in a public
    /// mutable field.
    /// </summary>
    public class OpcException : Exception
    {
        public StatusCodes Status;
        public OpcException(string message, StatusCodes status, Exception inner) : base(message, inner) { Status = status; }
        public OpcException(string message, StatusCodes status) : this(message, status, null) { }
    }
}

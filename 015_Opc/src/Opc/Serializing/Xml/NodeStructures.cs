/*
 * Stores a snapshot of server nodes as an XML file and reads it back. Node keeps one node's
 * attributes and references as plain properties, and SetAttribute puts each boxed attribute value
 * into the matching property. Reference reads and writes its own three fields as XML attributes
 * through IXmlSerializable. NodeStructures wraps the Node array and saves or loads the whole tree
 * with XmlSerializer, so whatever Save writes must also be readable by Load.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Opc.Types;

namespace Opc.Serializing.Xml
{
    [Serializable]
    public class Node
    {
        public NodeId NodeId { get; set; }
        public NodeClass NodeClass { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public LocalizedText Description { get; set; }
        public uint WriteMask { get; set; }
        public uint UserWriteMask { get; set; }
        public bool Executable { get; set; }
        public bool UserExecutable { get; set; }
        public byte EventNotifier { get; set; }
        public bool IsAbstract { get; set; }
        public bool Symmetric { get; set; }
        public LocalizedText InverseName { get; set; }
        public Opc.Types.Variant Value { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; }
        public uint[] ArrayDimensions { get; set; }
        public byte AccessLevel { get; set; }
        public byte UserAccessLevel { get; set; }
        public double MinimumSamplingInterval { get; set; }
        public bool Historizing { get; set; }
        public bool ContainsNoLoops { get; set; }
        public Reference[] References { get; set; }
        /// <summary>
        /// Each cast on the object value is an unboxing, so the runtime type must match exactly;
        /// for example, a boxed int passed for WriteMask throws InvalidCastException instead of
        /// being converted to uint.
        /// </summary>
        public void SetAttribute(Opc.Types.AttributeIds id, Object value)
        {
            // A null value returns before the switch, so the property keeps its current value (the
            // default on a new Node), and even an unsupported id is not rejected in that case.
            if (value == null)
            {
                return;
            }
            switch (id)
            {
                case Opc.Types.AttributeIds.NodeId:
                    this.NodeId = (NodeId)value;
                    break;
                case Opc.Types.AttributeIds.NodeClass:
                    this.NodeClass = (NodeClass)value;
                    break;
                case Opc.Types.AttributeIds.BrowseName:
                    this.BrowseName = (QualifiedName)value;
                    break;
                case Opc.Types.AttributeIds.DisplayName:
                    this.DisplayName = (LocalizedText)value;
                    break;
                case Opc.Types.AttributeIds.Description:
                    this.Description = (LocalizedText)value;
                    break;
                case Opc.Types.AttributeIds.WriteMask:
                    this.WriteMask = (uint)value;
                    break;
                case Opc.Types.AttributeIds.UserWriteMask:
                    this.UserWriteMask = (uint)value;
                    break;
                case Opc.Types.AttributeIds.IsAbstract:
                    this.IsAbstract = (bool)value;
                    break;
                case Opc.Types.AttributeIds.Symmetric:
                    this.Symmetric = (bool)value;
                    break;
                case Opc.Types.AttributeIds.InverseName:
                    this.InverseName = (LocalizedText)value;
                    break;
                case Opc.Types.AttributeIds.ContainsNoLoops:
                    this.ContainsNoLoops = (bool)value;
                    break;
                case Opc.Types.AttributeIds.EventNotifier:
                    this.EventNotifier = (byte)value;
                    break;
                case Opc.Types.AttributeIds.Value:
                    // Value is the only attribute that is wrapped in a Variant rather than cast,
                    // so any runtime type is accepted here.
                    this.Value = new Opc.Types.Variant(value);
                    break;
                case Opc.Types.AttributeIds.DataType:
                    this.DataType = (NodeId)value;
                    break;
                case Opc.Types.AttributeIds.ValueRank:
                    this.ValueRank = (int)value;
                    break;
                case Opc.Types.AttributeIds.ArrayDimensions:
                    this.ArrayDimensions = (uint[])value;
                    break;
                case Opc.Types.AttributeIds.AccessLevel:
                    this.AccessLevel = (byte)value;
                    break;
                case Opc.Types.AttributeIds.UserAccessLevel:
                    this.UserAccessLevel = (byte)value;
                    break;
                case Opc.Types.AttributeIds.MinimumSamplingInterval:
                    this.MinimumSamplingInterval = (double)value;
                    break;
                case Opc.Types.AttributeIds.Historizing:
                    this.Historizing = (bool)value;
                    break;
                case Opc.Types.AttributeIds.Executable:
                    this.Executable = (bool)value;
                    break;
                case Opc.Types.AttributeIds.UserExecutable:
                    this.UserExecutable = (bool)value;
                    break;
                // Read but not kept in the file.
                case Opc.Types.AttributeIds.DataTypeDefinition:
                case Opc.Types.AttributeIds.RolePermissions:
                case Opc.Types.AttributeIds.UserRolePermissions:
                case Opc.Types.AttributeIds.AccessRestrictions:
                case Opc.Types.AttributeIds.AccessLevelEx:
                    break;
                // Any id without a case throws, so one unknown attribute with a non-null value
                // aborts filling the whole node.
                default:
                    throw new System.Exception("Attribute not supported");
            }
        }
    }

    [Serializable]
    public class Reference : IXmlSerializable
    {
        /// <summary>
        /// This constructor can only be called from inside this class; any other caller must use
        /// the three-argument constructor.
        /// </summary>
        private Reference()
        { }
        public Reference(Opc.Types.NodeId nodeId, Opc.Types.NodeId type, bool forward)
        {
            this.NodeId = nodeId;
            this.Type = type;
            this.Forward = forward;
        }
        public NodeId NodeId { get; set; }
        public NodeId Type { get; set; }
        public bool Forward { get; set; }
        /// <summary>
        /// Returning null is allowed by IXmlSerializable, so no schema is published for this
        /// element.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// The fields come only from attributes on the current element, which mirrors WriteXml
        /// writing only attributes and no child content.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            this.NodeId = Opc.Types.NodeId.Parse(reader.GetAttribute("NodeId"));
            this.Type = Opc.Types.NodeId.Parse(reader.GetAttribute("Type"));
            // bool.Parse accepts the "True" or "False" text that bool.ToString writes, but a
            // missing Forward attribute gives null, and bool.Parse then throws.
            this.Forward = bool.Parse(reader.GetAttribute("Forward"));
            // Advancing past the element hands control back to the serializer at the next sibling.
            // Without this step the reader would stay on the same Reference element.
            reader.Read();
        }
        public void WriteXml(XmlWriter writer)
        {
            // A null NodeId or Type throws NullReferenceException here, so every Reference must be
            // fully set before saving. The text must also be parseable by NodeId.Parse for Load to
            // succeed.
            writer.WriteAttributeString("NodeId", this.NodeId.ToString());
            writer.WriteAttributeString("Type", this.Type.ToString());
            writer.WriteAttributeString("Forward", this.Forward.ToString());
        }
    }

    [Serializable]
    public class NodeStructures
    {
        public Node[] Nodes { get; set; }
        /// <summary>
        /// FileMode.Create replaces any existing file at the path, so each call writes a complete
        /// new snapshot.
        /// </summary>
        public void Save(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(NodeStructures));
            using (FileStream fstream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                serializer.Serialize(fstream, this);
            }
        }
        /// <summary>
        /// A missing file throws a general Exception before any stream is opened. Malformed XML
        /// makes Deserialize throw InvalidOperationException.
        /// </summary>
        public static NodeStructures Load(string path)
        {
            if (!File.Exists(path))
            {
                throw new Exception("No NodeStructures found");
            }
            XmlSerializer serializer = new XmlSerializer(typeof(NodeStructures));
            using (FileStream fstream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                // Default characters are not allowed for some reason, but accepted by UaExpert, thus turning this off:
                xmlSettings.CheckCharacters = false;
                // Skipping comments and whitespace keeps stray nodes from reaching ReadXml.
                // Reference relies on this, because it reads attributes from the current node and
                // advances only once.
                xmlSettings.IgnoreComments = true;
                xmlSettings.IgnoreWhitespace = true;
                using (XmlReader xmlReader = XmlReader.Create(fstream, xmlSettings))
                {
                    return (NodeStructures)serializer.Deserialize(xmlReader);
                }
            }
        }
    }
}

/*
 * Exposes one monitor communication configuration as an OPC object node whose property variables
 * read and write that configuration's fields. The configuration is looked up in
 * AppSettings.Default by the id held in m_id on every access, so getters always reflect the stored
 * settings rather than a cached copy. Each setter converts the incoming Variant, assigns the field
 * and saves the settings at once, so every single property write is persisted separately.
 * CreateNodeStructure must run first: it builds the object node and binds each variable to its
 * get_/set_ handler pair, which is the only path by which OPC clients reach this code.
 */
using System;
using System.Collections.Generic;

using Opc;
using Opc.Utilities;
using Opc.Types;
using DRAVAVAN.ServerSettings;

namespace DRAVAVAN
{
    public class CommunicationConfigurationNode : NodeStructureCreateable
    {
        /// <summary>
        /// Key used to find this node's entry in AppSettings.Default; it is set by the constructor
        /// and replaced by set_ID, so all handlers follow whatever id was last written.
        /// </summary>
        private int m_id = 0;
        /// <summary>
        /// Resolves the entry again on every access instead of caching it, so edits made to the
        /// settings elsewhere are seen by the next read.
        /// </summary>
        private MonitorConfiguration Config
        {
            get
            {
                try
                {
                    // Any exception from the lookup falls into the catch below and is handled like
                    // a missing entry.
                    MonitorConfiguration config = AppSettings.Default.GetById(this.m_id);
                    
                    // When no entry matches, a default MonitorConfiguration is returned so getters
                    // still produce values; that object is new on each access and is not stored
                    // anywhere here, so a setter's assignment to it is not seen by the next read.
                    if (config == null)
                    {
                        System.Diagnostics.Trace.TraceError("Accesing non-existing config, id: " + this.m_id);
                        config = new MonitorConfiguration();
                    }
                    
                    return config;
                }
                catch
                {
                    // Same fallback as the null case: the error is traced and a new default object
                    // is returned, so callers of Config never receive null.
                    System.Diagnostics.Trace.TraceError("Accesing non-existing config, id: " + this.m_id);
                    return new MonitorConfiguration();
                }
            }
        }       
        
        /// <summary>
        /// Stores only the id; no lookup happens until a handler first reads Config.
        /// </summary>
        public CommunicationConfigurationNode(int id)
        {
            this.m_id = id;
        }

        #region ID OPC Nodes
        /// <summary>
        /// Returns the ID field of the resolved entry, which is the default object's ID if the
        /// lookup found nothing.
        /// </summary>
        public DataValue get_ID(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(Config.ID));
        }

        /// <summary>
        /// Order matters: the ID is written through Config while m_id still holds the old id, so
        /// the existing entry is the one changed; m_id is updated afterwards so later handlers look
        /// up by the new value. If Convert.ToInt32 throws, neither the entry nor m_id is changed.
        /// </summary>
        public void set_ID(Variant value, Dictionary<string, object> user_args)
        {
            int newId = Convert.ToInt32(value);
            Config.ID = newId;
            this.m_id = newId;
            AppSettings.Default.Save();
        }
        #endregion

        #region ComProtocol OPC Nodes
        public DataValue get_ComProtocol(Dictionary<string, object> user_args)
        {
            // ComProtocol is wrapped without a null fallback, unlike the string getters further
            // down that substitute an empty string.
            return new DataValue(new Variant(Config.ComProtocol));
        }

        public void set_ComProtocol(Variant value, Dictionary<string, object> user_args)
        {
            // The value is formatted with a null format provider, so the current culture's
            // formatting is used for non-string Variants.
            Config.ComProtocol = value.ToString((IFormatProvider)null);
            AppSettings.Default.Save();
        }
        #endregion

        #region MonitorAddress OPC Nodes
        public DataValue get_MonitorAddress(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(Config.MonitorAddress));
        }

        public void set_MonitorAddress(Variant value, Dictionary<string, object> user_args)
        {
            // Convert.ToInt32 throws on input it cannot convert, which leaves the stored value and
            // the saved settings as they were.
            Config.MonitorAddress = Convert.ToInt32(value);
            AppSettings.Default.Save();
        }
        #endregion

        #region ComPort OPC Nodes
        public DataValue get_ComPort(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(Config.ComPort));
        }

        public void set_ComPort(Variant value, Dictionary<string, object> user_args)
        {
            Config.ComPort = Convert.ToInt32(value);
            AppSettings.Default.Save();
        }
        #endregion

        #region ComBaudrate OPC Nodes
        public DataValue get_ComBaudrate(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(Config.ComBaudrate));
        }

        public void set_ComBaudrate(Variant value, Dictionary<string, object> user_args)
        {
            Config.ComBaudrate = Convert.ToInt32(value);
            AppSettings.Default.Save();
        }
        #endregion

        #region ComType OPC Nodes
        public DataValue get_ComType(Dictionary<string, object> user_args)
        {
            // ComType is also passed through without a null fallback.
            return new DataValue(new Variant(Config.ComType));
        }

        public void set_ComType(Variant value, Dictionary<string, object> user_args)
        {
            Config.ComType = value.ToString((IFormatProvider)null);
            AppSettings.Default.Save();
        }
        #endregion

        #region ComTypeOverride OPC Nodes
        public DataValue get_ComTypeOverride(Dictionary<string, object> user_args)
        {
            // A null override is reported as an empty string so clients always receive a String
            // value.
            return new DataValue(new Variant(Config.ComTypeOverride ?? ""));
        }

        public void set_ComTypeOverride(Variant value, Dictionary<string, object> user_args)
        {
            // Writing an empty string stores an empty string, not null, so it differs from an
            // entry that never had this field set.
            Config.ComTypeOverride = value.ToString((IFormatProvider)null);
            AppSettings.Default.Save();
        }
        #endregion

        #region Tag OPC Nodes
        public DataValue get_Tag(Dictionary<string, object> user_args)
        {
            // A null Tag is presented as an empty string.
            return new DataValue(new Variant(Config.Tag ?? ""));
        }

        public void set_Tag(Variant value, Dictionary<string, object> user_args)
        {
            Config.Tag = value.ToString((IFormatProvider)null);
            AppSettings.Default.Save();
        }
        #endregion

        #region TcpUrl OPC Nodes
        public DataValue get_TcpUrl(Dictionary<string, object> user_args)
        {
            // A null URL is presented as an empty string.
            return new DataValue(new Variant(Config.TcpUrl ?? ""));
        }

        public void set_TcpUrl(Variant value, Dictionary<string, object> user_args)
        {
            Config.TcpUrl = value.ToString((IFormatProvider)null);
            AppSettings.Default.Save();
        }
        #endregion

        #region ResponseTimeout OPC Nodes
        public DataValue get_ResponseTimeout(Dictionary<string, object> user_args)
        {
            // Exposed under the browse name ResponseTimeoutMilliseconds; the value is the
            // millisecond count stored in ResponseTimeoutInMilliseconds.
            return new DataValue(new Variant(Config.ResponseTimeoutInMilliseconds));
        }

        public void set_ResponseTimeout(Variant value, Dictionary<string, object> user_args)
        {
            Config.ResponseTimeoutInMilliseconds = Convert.ToInt32(value);
            AppSettings.Default.Save();
        }
        #endregion

        #region Retries OPC Nodes
        public DataValue get_Retries(Dictionary<string, object> user_args)
        {
            // Retries is an int field, so it needs no null fallback.
            return new DataValue(new Variant(Config.Retries));
        }

        public void set_Retries(Variant value, Dictionary<string, object> user_args)
        {
            Config.Retries = Convert.ToInt32(value);
            AppSettings.Default.Save();
        }
        #endregion

        #region ForceCCW OPC Nodes
        public DataValue get_ForceCCW(Dictionary<string, object> user_args)
        {
            // ForceCCW is stored and exposed as a string, matching the String data type given to
            // its node.
            return new DataValue(new Variant(Config.ForceCCW ?? ""));
        }

        public void set_ForceCCW(Variant value, Dictionary<string, object> user_args)
        {
            Config.ForceCCW = value.ToString((IFormatProvider)null);
            AppSettings.Default.Save();
        }
        #endregion

        #region UsbMac OPC Nodes
        public DataValue get_UsbMac(Dictionary<string, object> user_args)
        {
            // A null UsbMac is presented as an empty string.
            return new DataValue(new Variant(Config.UsbMac ?? ""));
        }

        public void set_UsbMac(Variant value, Dictionary<string, object> user_args)
        {
            Config.UsbMac = value.ToString((IFormatProvider)null);
            AppSettings.Default.Save();
        }
        #endregion

        #region Username OPC Nodes
        public DataValue get_Username(Dictionary<string, object> user_args)
        {
            // A null Username is presented as an empty string.
            return new DataValue(new Variant(Config.Username ?? ""));
        }

        public void set_Username(Variant value, Dictionary<string, object> user_args)
        {
            Config.Username = value.ToString((IFormatProvider)null);
            AppSettings.Default.Save();
        }
        #endregion
     
        #region Password OPC Nodes
        public DataValue get_Password(Dictionary<string, object> user_args)
        {
            // Returns the stored Password text as is, or an empty string when it is null.
            return new DataValue(new Variant(Config.Password ?? ""));
        }

        public void set_Password(Variant value, Dictionary<string, object> user_args)
        {
            Config.Password = value.ToString((IFormatProvider)null);
            AppSettings.Default.Save();
        }
        #endregion

        #region ExtraOptions OPC Nodes
        public DataValue get_ExtraOptions(Dictionary<string, object> user_args)
        {
            // A null ExtraOptions is presented as an empty string.
            return new DataValue(new Variant(Config.ExtraOptions ?? ""));
        }

        public void set_ExtraOptions(Variant value, Dictionary<string, object> user_args)
        {
            Config.ExtraOptions = value.ToString((IFormatProvider)null);
            AppSettings.Default.Save();
        }
        #endregion

        /// <summary>
        /// Builds the object node and one property variable per configuration field under
        /// parentNode, recording every created NodeId in m_createdNodes. Each variable's data type
        /// must match what its getter returns: Int32 for int fields and String for text fields.
        /// </summary>
        public override void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            // Only a DataStoreMemory is accepted; any other store fails before a single node is
            // created.
            if (!(datastore is DataStoreMemory))
            {
                throw new ArgumentException("Must be decendant of DataStoreMemory", "datastore");
            }

            // Allocate a list of nodes created
            m_createdNodes = new List<NodeId>();

            // Create this node
            NodeId objectNode = NodeStructureCreator.CreateObjectNode(datastore, parentNode, "CommunicationConfiguration",
                new ObjectNodeExecuteable(this), ObjectTypeIds.BaseObjectType, null);
            // The object node is recorded first, before its child variables.
            m_createdNodes.Add(objectNode);

            // Each variable binds a GetHandler and SetHandler delegate to this instance, so reads
            // and writes from clients go through the handlers above and the Config lookup.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "ID",
                    DataTypeIds.Int32,
                    new VariableNodeExecuteable(new GetHandler(get_ID), new SetHandler(set_ID)),
                    null, false, VariableTypeIds.PropertyType, -1, null));

            // The browse name is Protocol, while the handlers and the settings field are named
            // ComProtocol.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "Protocol",
                    DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(get_ComProtocol), new SetHandler(set_ComProtocol)),
                    null, false, VariableTypeIds.PropertyType, -1, null));

            // The settings value is stored as an int and is declared here as Int32 to match
            // get_MonitorAddress.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "MonitorAddress",
                    DataTypeIds.Int32,
                    new VariableNodeExecuteable(new GetHandler(get_MonitorAddress), new SetHandler(set_MonitorAddress)),
                    null, false, VariableTypeIds.PropertyType, -1, null));

            // The port is stored as an int and exposed as Int32.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "ComPort",
                    DataTypeIds.Int32,
                    new VariableNodeExecuteable(new GetHandler(get_ComPort), new SetHandler(set_ComPort)),
                    null, false, VariableTypeIds.PropertyType, -1, null));

            // The baud rate is stored as an int and exposed as Int32.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "ComBaudrate",
                    DataTypeIds.Int32,
                    new VariableNodeExecuteable(new GetHandler(get_ComBaudrate), new SetHandler(set_ComBaudrate)),
                    null, false, VariableTypeIds.PropertyType, -1, null));

            // ComType has a String node here, and its getter returns the field without a null
            // fallback.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "ComType",
                    DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(get_ComType), new SetHandler(set_ComType)),
                    null, false, VariableTypeIds.PropertyType, -1, null));

            // The TcpUrl node reads through get_TcpUrl, which never returns null.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "TcpUrl",
                    DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(get_TcpUrl), new SetHandler(set_TcpUrl)),
                    null, false, VariableTypeIds.PropertyType, -1, null));

            // The browse name differs from the handler names and from the settings field
            // ResponseTimeoutInMilliseconds.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "ResponseTimeoutMilliseconds",
                    DataTypeIds.Int32,
                    new VariableNodeExecuteable(new GetHandler(get_ResponseTimeout), new SetHandler(set_ResponseTimeout)),
                    null, false, VariableTypeIds.PropertyType, -1, null));

            // Retries is exposed as Int32, matching its int field.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "Retries",
                    DataTypeIds.Int32,
                    new VariableNodeExecuteable(new GetHandler(get_Retries), new SetHandler(set_Retries)),
                    null, false, VariableTypeIds.PropertyType, -1, null));

            // ForceCCW is declared as String, so clients read and write it as text.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "ForceCCW",
                    DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(get_ForceCCW), new SetHandler(set_ForceCCW)),
                    null, false, VariableTypeIds.PropertyType, -1, null));

            // UsbMac is exposed as a plain String property.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "UsbMac",
                    DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(get_UsbMac), new SetHandler(set_UsbMac)),
                    null, false, VariableTypeIds.PropertyType, -1, null));
            
            // Username is exposed as a String property whose getter never returns null.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "Username",
                    DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(get_Username), new SetHandler(set_Username)),
                    null, false, VariableTypeIds.PropertyType, -1, null));
            
            // Password uses the same get and set handler pattern as every other String property.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "Password",
                     DataTypeIds.String,
                     new VariableNodeExecuteable(new GetHandler(get_Password), new SetHandler(set_Password)),
                     null, false, VariableTypeIds.PropertyType, -1, null));

            // ComTypeOverride is registered after Password even though its handlers are defined
            // earlier; the order of these calls sets the order of the entries in m_createdNodes.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "ComTypeOverride",
                     DataTypeIds.String,
                     new VariableNodeExecuteable(new GetHandler(get_ComTypeOverride), new SetHandler(set_ComTypeOverride)),
                     null, false, VariableTypeIds.PropertyType, -1, null));

            // ExtraOptions is stored and exposed as a single String value.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "ExtraOptions",
                     DataTypeIds.String,
                     new VariableNodeExecuteable(new GetHandler(get_ExtraOptions), new SetHandler(set_ExtraOptions)),
                     null, false, VariableTypeIds.PropertyType, -1, null));

            // Tag is registered last, so its NodeId is the final entry in m_createdNodes.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, objectNode, "Tag",
                     DataTypeIds.String,
                     new VariableNodeExecuteable(new GetHandler(get_Tag), new SetHandler(set_Tag)),
                     null, false, VariableTypeIds.PropertyType, -1, null));
        }
    }
}

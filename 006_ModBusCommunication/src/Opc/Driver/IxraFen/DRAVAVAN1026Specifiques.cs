/*
 * Builds a device-specific node subtree for a monitor and serves its values on demand.
 * CreateNodeStructure first creates the monitor's CCW register nodes. It then attaches computed
 * sensor-text and authorization-timestamp properties, an AuthorizeSetup method and, when a
 * SpectrumRaw node exists, a Spectrums object whose values come from a single shared Modbus
 * spectrum register. Every getter resolves paths relative to m_rootId, so none of them can run
 * before CreateNodeStructure has set it. Each class keeps the ids it created, so
 * DeleteNodeStructurer can remove only the ids in the given data store's namespace and then
 * cascade to its children.
 */
using System;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Data.OleDb;

using Opc;
using Opc.Types;
using Opc.Utilities;
using Opc.Serializing;

using ModBusCommunication;

namespace Opc.Driver.IxraFen
{
    /// <summary>
    /// Handles the "DRAVAVAN1026" device type; all data access goes through the monitor passed to
    /// the constructor.
    /// </summary>
    public class DRAVAVAN1026Specifiques : IMonitorSpecifiqueNodes, INodeStructureCreateable
    {
        private IxraFenMonitor m_monitor = null;
        /// <summary>
        /// Ids created directly by this instance; the spectrum subtree's ids are tracked by
        /// m_spectrum instead.
        /// </summary>
        private List<NodeId> m_createdNodes = new List<NodeId>();
        /// <summary>
        /// Parent node given to CreateNodeStructure; it stays null until then, and every
        /// TranslatePath lookup in the getters starts from it.
        /// </summary>
        private NodeId m_rootId = null;
        /// <summary>
        /// Set only when MeasurementResults/SpectrumRaw exists at creation time, and cleared by
        /// DeleteNodeStructurer.
        /// </summary>
        private SpectrumCalculated m_spectrum = null;
        /// <summary>
        /// A copy of m_monitor.CCW taken at creation and exposed through CreatedAtCCW; later
        /// changes to the monitor's CCW do not alter it.
        /// </summary>
        private string m_createdAtCCW = null;

        /// <summary>
        /// Re-reads the monitor's transport on every access and throws BadNotConnected instead of
        /// returning null, so callers must expect that exception.
        /// </summary>
        private DRAVAVANModbusTransport m_modbus_transport { get { if (m_monitor.ModbusTransport == null) throw new OpcException("No connection", StatusCodes.BadNotConnected); return m_monitor.ModbusTransport; } }
        /// <summary>
        /// Same pattern for the CCW register map, which is needed both to create register nodes and
        /// to call device functions.
        /// </summary>
        private DRAVAVANModbusCCW m_modbus_ccw { get { if (m_monitor.ModbusCCW == null) throw new OpcException("No ccw", StatusCodes.BadNotConnected); return m_monitor.ModbusCCW; } }

        /// <summary>
        /// Get the CCW this was created under
        /// </summary>
        /// <returns>the CCW</returns>
        public string CreatedAtCCW { get { return m_createdAtCCW; } }
        /// <summary>
        /// Get the type this was created under
        /// </summary>
        /// <returns>the type</returns>
        public string CreatedAtType { get { return "DRAVAVAN1026"; } }

        #region Construction/Destruction
        /// <summary>
        /// Constructor
        /// </summary>
        public DRAVAVAN1026Specifiques(IxraFenMonitor monitor) { m_monitor = monitor; }
        #endregion

        #region Getters
        /// <summary>
        /// Gets the timestamp of the last setup change
        /// </summary>
        /// <param name="user_args">User parameters</param>
        /// <returns>The timestamp</returns>
        private DataValue get_AuthTimeStamp(Dictionary<string, object> user_args)
        {
            // The year, month/day and hour/minute parts are stored as three sibling nodes under
            // GeneralSetupAndStatus.
            NodeId setupNodeId = m_monitor.MasterDataStore.TranslatePath(m_rootId, "GeneralSetupAndStatus");
            NodeId authYYYYNodeId = m_monitor.MasterDataStore.TranslatePath(setupNodeId, "AuthYYYY");
            NodeId authMMDDNodeId = m_monitor.MasterDataStore.TranslatePath(setupNodeId, "AuthMMDD");
            NodeId authHHMMNodeId = m_monitor.MasterDataStore.TranslatePath(setupNodeId, "AuthHHMM");

            // These are placeholders with a null value and a DateTime(1,1,1) timestamp, which
            // ReadNodeValues fills in.
            DataValueEx authYYYYValue = new DataValueEx(authYYYYNodeId, AttributeIds.Value, null, StatusCodes.Good, new DateTime(1, 1, 1));
            DataValueEx authMMDDValue = new DataValueEx(authMMDDNodeId, AttributeIds.Value, null, StatusCodes.Good, new DateTime(1, 1, 1));
            DataValueEx authHHMMValue = new DataValueEx(authHHMMNodeId, AttributeIds.Value, null, StatusCodes.Good, new DateTime(1, 1, 1));

            // All three parts are read in one call, so they come from the same read pass.
            m_monitor.ReadNodeValues(new DataValueEx[] { authYYYYValue, authMMDDValue, authHHMMValue }, 0);

            // The year is parsed from a string, while month/day and hour/minute are UInt16 values
            // whose four hex digits are read as decimal pairs. For example, MMDD 0x1225 gives
            // "1225", so month 12 and day 25, and HHMM 0x0930 gives 9:30. Seconds are always 0.
            // Any cast, parse or DateTime range failure, including a value left null by a failed
            // read, returns DateTime(1,1,1) instead of a bad status.
            try
            {
                return new DataValue(new Variant(
                    new DateTime(
                        Int32.Parse((string)authYYYYValue.Value),
                        Int32.Parse(((UInt16)authMMDDValue.Value).ToString("X4").Substring(0, 2)),
                        Int32.Parse(((UInt16)authMMDDValue.Value).ToString("X4").Substring(2, 2)),
                        Int32.Parse(((UInt16)authHHMMValue.Value).ToString("X4").Substring(0, 2)),
                        Int32.Parse(((UInt16)authHHMMValue.Value).ToString("X4").Substring(2, 2)),
                        0
                        )
                    )
                );
            }
            catch { return new DataValue(new Variant(new DateTime(1, 1, 1))); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Method implementation for Authorize setup
        /// </summary>
        /// <param name="args">Function arguments (String CHFNo, String CHFVersion, String CHTNo, String CHTVersion)</param>
        /// <returns>Function result (Bool success)</returns>
        private Variant[] AuthorizeSetupMethod(Variant[] args)
        {
            // Exactly four arguments are required; a null array and a wrong count both give
            // BadArgumentsMissing.
            if (args == null || args.Length != 4)
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);

            String chf_no, chf_version, cht_no, cht_version;
            // Conversion failures on any argument are reported with the same BadArgumentsMissing
            // status as a wrong count.
            try
            {
                chf_no = args[0].ToString((IFormatProvider)null);
                chf_version = args[1].ToString((IFormatProvider)null);
                cht_no = args[2].ToString((IFormatProvider)null);
                cht_version = args[3].ToString((IFormatProvider)null);
            }
            catch (Exception) { throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing); }

            // Every exception here, including BadNotConnected from the transport or CCW accessors,
            // is rethrown as BadInternalError.
            try
            {
                // The device call takes the CCW register map and the monitor's configured retry
                // count, and the strings in the order of the method's declared inputs.
                Boolean success = m_modbus_transport.Functions.AuthorizeSetup(m_modbus_ccw, chf_no, chf_version, cht_no, cht_version, m_monitor.MonitorConfiguration.Retries);
                // A single Boolean output, matching the one "success" output argument declared in
                // CreateNodeStructure.
                return new Variant[] { new Variant(success) };
            }
            catch (Exception) { throw new OpcException("Error during function", StatusCodes.BadInternalError); }
        }

        /// <summary>
        /// The four page getters differ only in the page path they pass to get_SensorText;
        /// user_args is not read.
        /// </summary>
        private DataValue get_Page1SensorText(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(get_SensorText(m_monitor.MasterDataStore.TranslatePath(m_rootId, "ExternalTransducerInfo/Page1"))));
        }

        private DataValue get_Page2SensorText(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(get_SensorText(m_monitor.MasterDataStore.TranslatePath(m_rootId, "ExternalTransducerInfo/Page2"))));
        }

        private DataValue get_Page3SensorText(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(get_SensorText(m_monitor.MasterDataStore.TranslatePath(m_rootId, "ExternalTransducerInfo/Page3"))));
        }

        private DataValue get_Page4SensorText(Dictionary<string, object> user_args)
        {
            return new DataValue(new Variant(get_SensorText(m_monitor.MasterDataStore.TranslatePath(m_rootId, "ExternalTransducerInfo/Page4"))));
        }

        /// <summary>
        /// Builds the text from values already held in the master data store, without a device
        /// read. It returns "" when AccelerometerType1 is 0 or 0xFFFF.
        /// </summary>
        private string get_SensorText(NodeId pageNodeId)
        {
            UInt16 accelerometerType = m_monitor.MasterDataStore.ReadNodeAttribute<UInt16>(
                m_monitor.MasterDataStore.TranslatePath(pageNodeId, "AccelerometerType1"), AttributeIds.Value);
            if (accelerometerType == 0 || accelerometerType == 0xFFFF) return "";

            // For example, CHBType "A", chbVersion 3, YYWW 1512 and SN 345 give "CHBA v.3 Sensor
            // SN: 201512345". YYWW and SN are appended in plain decimal with no padding or
            // separator.
            return
                "CHB" + m_monitor.MasterDataStore.ReadNodeAttribute<String>(
                    m_monitor.MasterDataStore.TranslatePath(pageNodeId, "CHBType"), AttributeIds.Value).ToString() +
                " v." + m_monitor.MasterDataStore.ReadNodeAttribute<UInt16>(
                    m_monitor.MasterDataStore.TranslatePath(pageNodeId, "chbVersion"), AttributeIds.Value).ToString() +
                " Sensor SN: 20" + m_monitor.MasterDataStore.ReadNodeAttribute<UInt16>(
                    m_monitor.MasterDataStore.TranslatePath(pageNodeId, "YYWW"), AttributeIds.Value).ToString() +
                    m_monitor.MasterDataStore.ReadNodeAttribute<UInt16>(
                    m_monitor.MasterDataStore.TranslatePath(pageNodeId, "SN"), AttributeIds.Value).ToString();
        }

        /// <summary>
        /// Gets wether or not the transducer is writeable for page nr
        /// </summary>
        public bool GetTransducerIsWriteable(int page_no)
        {
            // The path is built from page_no, and the value is fetched through ReadNodeValues, as
            // get_AuthTimeStamp does, rather than ReadNodeAttribute.
            DataValueEx transducerMountedValue = new DataValueEx(m_monitor.MasterDataStore.TranslatePath(m_rootId, "HardwareIdentity/Page" + page_no + "/TransducerMounted"), AttributeIds.Value, null, StatusCodes.Good, new DateTime(1, 1, 1));
            m_monitor.ReadNodeValues(new DataValueEx[] { transducerMountedValue }, 0);
            // Any status other than Good makes the page count as not writeable.
            if (transducerMountedValue.StatusCode == StatusCodes.Good)
            {
                // The monitor's CCW string is parsed as hex, and the minimum TransducerMounted
                // value depends on it. CCW "5A0" is below 0x600, so it needs 3 or more; "0610"
                // needs 7 or more. A CCW that is not valid hex throws.
                if (Convert.ToUInt16("0x" + m_monitor.CCW, 16) < 0x600) return transducerMountedValue.Value.ToUInt16(null) >= 3;
                else return transducerMountedValue.Value.ToUInt16(null) >= 7;
            }
            return false;
        }
        #endregion

        #region INodeStructureCreateable Members
        /// <summary>
        /// Create the node structure for a CHTxxxx
        /// </summary>
        /// <param name="datastore">the datastore to create it in</param>
        /// <param name="parentNode">the parent node</param>
        public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            // Must happen first, because every getter registered below resolves its paths from
            // m_rootId.
            m_rootId = parentNode;
            m_createdAtCCW = m_monitor.CCW;
            // Register nodes are created before the path lookups below, which test for and attach
            // to nodes under the root.
            m_createdNodes.AddRange(m_monitor.CreateCCWNodes(m_modbus_ccw.Registers));

            // Only Page1's presence is checked; once it exists, nodes are added under Page2 to
            // Page4 as well.
            if (m_monitor.MasterDataStore.TranslatePath(m_rootId, "ExternalTransducerInfo/Page1") != null)
            {
                // Each SensorText property has no stored value; its page getter computes it on
                // every read.
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(m_monitor,
                    m_monitor.MasterDataStore.TranslatePath(m_rootId, "ExternalTransducerInfo/Page1"),
                    "SensorText", DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(get_Page1SensorText), null),
                    null, false, VariableTypeIds.PropertyType,
                    ValueRanks.Scalar, null)
                    );

                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(m_monitor,
                    m_monitor.MasterDataStore.TranslatePath(m_rootId, "ExternalTransducerInfo/Page2"),
                    "SensorText", DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(get_Page2SensorText), null),
                    null, false, VariableTypeIds.PropertyType,
                    ValueRanks.Scalar, null)
                    );

                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(m_monitor,
                    m_monitor.MasterDataStore.TranslatePath(m_rootId, "ExternalTransducerInfo/Page3"),
                    "SensorText", DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(get_Page3SensorText), null),
                    null, false, VariableTypeIds.PropertyType,
                    ValueRanks.Scalar, null)
                    );

                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(m_monitor,
                    m_monitor.MasterDataStore.TranslatePath(m_rootId, "ExternalTransducerInfo/Page4"),
                    "SensorText", DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(get_Page4SensorText), null),
                    null, false, VariableTypeIds.PropertyType,
                    ValueRanks.Scalar, null)
                    );
            }

            // Added unconditionally, so GeneralSetupAndStatus is expected under the root for every
            // instance of this type.
            m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(m_monitor,
                m_monitor.MasterDataStore.TranslatePath(m_rootId, "GeneralSetupAndStatus"),
                "AuthTimeStamp", DataTypeIds.DateTime,
                new VariableNodeExecuteable(new GetHandler(get_AuthTimeStamp), null),
                null, false, VariableTypeIds.PropertyType,
                ValueRanks.Scalar, null)
                );

            // The spectrum subtree goes under MeasurementResults only when a SpectrumRaw node is
            // present. Its ids belong to m_spectrum, not m_createdNodes.
            if (m_monitor.MasterDataStore.TranslatePath(m_rootId, "MeasurementResults/SpectrumRaw") != null)
            {
                NodeId resultsNodeId = m_monitor.MasterDataStore.TranslatePath(m_rootId, "MeasurementResults");
                m_spectrum = new SpectrumCalculated(m_monitor);
                m_spectrum.CreateNodeStructure(m_monitor, resultsNodeId);
            }

            // CreateMethodNode returns several ids, all of which are kept for deletion. The input
            // order CHFNo, CHFVersion, CHTNo, CHTVersion is the order AuthorizeSetupMethod reads
            // from args[0] to args[3].
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(m_monitor, m_rootId,
                "AuthorizeSetup",
                new Argument[]{
                    new Argument("CHFNo", DataTypeIds.String),
                    new Argument("CHFVersion", DataTypeIds.String),
                    new Argument("CHTNo", DataTypeIds.String),
                    new Argument("CHTVersion", DataTypeIds.String)
                    }
                , new Argument[] { new Argument("success", DataTypeIds.Boolean) }
                , new MethodNodeExecuteable(new MethodHandler(AuthorizeSetupMethod)), null));
        }

        /// <summary>
        /// Deletes the node structure
        /// </summary>
        /// <param name="datastore">the datastore to create it in</param>
        public void DeleteNodeStructurer(IDataStore datastore)
        {
            // Only ids in this data store's namespace are deleted and then dropped from the list;
            // ids from other namespaces remain for a later call with their own store.
            datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements) { return (elements.Namespace == datastore.Namespace); }), true);
            m_createdNodes.RemoveAll(delegate(NodeId elements) { return (elements.Namespace == datastore.Namespace); });
            // Dropping m_spectrum means a later CreateNodeStructure builds a fresh spectrum
            // subtree.
            if (m_spectrum != null) m_spectrum.DeleteNodeStructurer(datastore);
            m_spectrum = null;
        }
        #endregion

        /// <summary>
        /// Groups a Spectrums object with two GraphInfo nodes and one SpectrumResults node, all
        /// reading the same register array.
        /// </summary>
        private class SpectrumCalculated : INodeStructureCreateable
        {
            private IxraFenMonitor m_monitor = null;
            private GraphInfo m_spectrum1Info = null;
            private GraphInfo m_spectrum2Info = null;
            private SpectrumResults m_results = null;
            private List<NodeId> m_createdNodes = new List<NodeId>();
            private DRAVAVANModbusTransport m_modbus_unit { get { if (m_monitor.ModbusTransport == null) throw new OpcException("No connection", StatusCodes.BadNotConnected); return m_monitor.ModbusTransport; } }

            public SpectrumCalculated(IxraFenMonitor monitor)
            {
                m_monitor = monitor;
                // A single register is described only by its type name and storage. Because the
                // same array instance goes to all three helpers, a read by any of them updates the
                // LastRead the others see.
                ModBusRegister primary_spectrum = new ModBusRegister();
                primary_spectrum.Type = "tpch1026c068x_spectrum_buffer";
                primary_spectrum.Storage = "PrimaryInstantBuffer";
                ModBusRegister[] regs = new ModBusRegister[] { primary_spectrum };
                // The two GraphInfo instances get index 0 and index 1 and otherwise share the same
                // register.
                m_spectrum1Info = new GraphInfo(m_monitor, 0, regs);
                m_spectrum2Info = new GraphInfo(m_monitor, 1, regs);
                m_results = new SpectrumResults(m_monitor, regs);
            }

            /// <summary>
            /// Serves the Results node as one encoded structure. A failed spectrum load gives
            /// BadDataUnavailable.
            /// </summary>
            private DataValue getSpectrumResults(Dictionary<string, object> user_args)
            {
                if (m_results != null)
                {
                    Variant results = m_results.GetSpectrumStruture();
                    if (results != null) return new DataValue(results);
                    else return new DataValue(StatusCodes.BadDataUnavailable);
                }
                else return null;
            }
            #region Create/Delete nodes
            public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
            {
                // The object node's handler is this instance; the child nodes below are tracked in
                // this class's own list.
                NodeId spectrumsNodeId = NodeStructureCreator.CreateObjectNode(datastore, parentNode, "Spectrums", new ObjectNodeExecuteable(this), ObjectTypeIds.BaseObjectType, null);
                m_createdNodes.Add(spectrumsNodeId);

                // The info nodes have no value handler; their values come from the XUnit, YUnit
                // and XValues children that GraphInfo adds.
                NodeId spectrum1InfoNodeId = NodeStructureCreator.CreateVariableNode(datastore, spectrumsNodeId, "Spectrum1Info", DataTypeIds.Structure, null, true, VariableTypeIds.BaseDataVariableType, ValueRanks.Scalar, null);
                m_createdNodes.Add(spectrum1InfoNodeId);

                NodeId spectrum2InfoNodeId = NodeStructureCreator.CreateVariableNode(datastore, spectrumsNodeId, "Spectrum2Info", DataTypeIds.Structure, null, true, VariableTypeIds.BaseDataVariableType, ValueRanks.Scalar, null);
                m_createdNodes.Add(spectrum2InfoNodeId);

                NodeId resultsNodeId = NodeStructureCreator.CreateVariableNode(datastore, spectrumsNodeId, "Results", DataTypeIds.Structure, new VariableNodeExecuteable(new GetHandler(getSpectrumResults), null), null, true, VariableTypeIds.BaseDataVariableType, ValueRanks.Scalar, null);
                m_createdNodes.Add(resultsNodeId);

                // Child properties are created only after their parent nodes exist, because each
                // needs its parent's id.
                m_spectrum1Info.CreateNodeStructure(datastore, spectrum1InfoNodeId);
                m_spectrum2Info.CreateNodeStructure(datastore, spectrum2InfoNodeId);
                m_results.CreateNodeStructure(datastore, resultsNodeId);
            }

            public void DeleteNodeStructurer(IDataStore datastore)
            {
                // This class's own nodes are deleted first, then each child removes the ids it
                // created in the same namespace.
                datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements) { return (elements.Namespace == datastore.Namespace); }), true);
                m_createdNodes.RemoveAll(delegate(NodeId elements) { return (elements.Namespace == datastore.Namespace); });
                m_spectrum1Info.DeleteNodeStructurer(datastore);
                m_spectrum2Info.DeleteNodeStructurer(datastore);
                m_results.DeleteNodeStructurer(datastore);
            }
            #endregion
        }

        /// <summary>
        /// Serves the unit strings and the frequency axis for a spectrum graph, looking the axis up
        /// in a setup-bank database from fields of the device spectrum.
        /// </summary>
        private class GraphInfo : INodeStructureCreateable
        {
            IxraFenMonitor m_monitor = null;
            private List<NodeId> m_createdNodes = new List<NodeId>();
            private ModBusRegister[] m_reg = null;
            private int m_spectrum_index = 0;
            private DRAVAVANModbusTransport m_modbus_unit { get { if (m_monitor.ModbusTransport == null) throw new OpcException("No connection", StatusCodes.BadNotConnected); return m_monitor.ModbusTransport; } }
                        
            public GraphInfo(IxraFenMonitor monitor, int spectrum_index, ModBusRegister[] spectrum_reg)
            {
                m_spectrum_index = spectrum_index;
                m_reg = spectrum_reg;
                m_monitor = monitor;
            }

            /// <summary>
            /// Reads the shared register on every call, with no caching. It returns null when there
            /// is no read result, the read reported an error, or the value is null.
            /// </summary>
            private SpectrumStruct? LoadSpectrum(int retries)
            {
                m_modbus_unit.ReadRegisters(m_reg, retries);
                if (m_reg[0].LastRead == null || m_reg[0].LastRead.Error != null || m_reg[0].LastRead.Value == null) return null;
                return (SpectrumStruct)m_reg[0].LastRead.Value;
            }

            /// <summary>
            /// Returns null when FFTSetupTableCHTn is 0 or when no row matches FFTSetupIdx.
            /// </summary>
            private float[] FetchSpectrumXValues(SpectrumStruct sp)
            {
                float[] XValues = null;
                
                if (sp.FFTSetupTableCHTn == 0) return null;
                int index = sp.FFTSetupIdx;
                // The table name comes from the spectrum fields, with the version padded to four
                // hex digits. For example, CHTn 0x8014 and CHTv 0x0102 give "CHT8014v0102".
                String tableName = "CHT" + sp.FFTSetupTableCHTn.ToString("X") + "v" + sp.FFTSetupTableCHTv.ToString("X4");

                // The database file must sit in the same directory as this assembly.
                string xRefDbPath = Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), "CHT8014_FFT_SetupBank.mdb");

                // The Jet 4.0 OLE DB provider is available to 32-bit processes only.
                OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"" + xRefDbPath + "\";");
                conn.Open();
                OleDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT * FROM [" + tableName + "] WHERE Index = " + index + ";";
                OleDbDataReader reader = null;
                // The finally block closes the reader and the connection on every path. Query or
                // column errors are wrapped as "Couldn't fetch from database", with the original
                // exception as the cause.
                try
                {
                    reader = cmd.ExecuteReader();
                    if (reader.Read())
                    {
                        // Column names must match the table exactly, including the embedded and
                        // trailing spaces. The upper bound is read but its value is not used.
                        float lower = (float)reader.GetDouble(reader.GetOrdinal("Exact_ Lower_(Hz) "));
                        reader.GetDouble(reader.GetOrdinal("Exact_ Upper_(Hz)"));
                        float res = (float)reader.GetDouble(reader.GetOrdinal("Resolution_(Hz)"));
                        // The Lines count sets the array length, and each point is lower + i *
                        // res. For example, lower 0, resolution 2.5 and 4 lines give 0, 2.5, 5 and
                        // 7.5.
                        XValues = new float[(int)reader.GetDouble(reader.GetOrdinal("Lines"))];
                        for (int i = 0; i < XValues.Length; i++) XValues[i] = lower + (i * res);
                    }
                    reader.Close();
                }
                catch (Exception e) { throw new Exception("Couldn't fetch from database", e); }
                finally
                {
                    if (reader != null) reader.Close();
                    conn.Close();
                }
                return XValues;
            }

            #region Getters/setters
            /// <summary>
            /// Both unit getters always return an empty string.
            /// </summary>
            private DataValue getXUnit(Dictionary<string, object> user_args)
            {
                return new DataValue(new Variant(""));
            }

            private DataValue getYUnit(Dictionary<string, object> user_args)
            {
                return new DataValue(new Variant(""));
            }

            /// <summary>
            /// A failed device read gives BadDataUnavailable. A null axis from the database lookup
            /// is wrapped as a null value, and database exceptions propagate to the caller.
            /// </summary>
            private DataValue getXValues(Dictionary<string, object> user_args)
            {
                SpectrumStruct? sp = LoadSpectrum(m_monitor.MonitorConfiguration.Retries);
                if (sp == null)
                {
                    return new DataValue(StatusCodes.BadDataUnavailable);
                }
                return new DataValue(new Variant((object)FetchSpectrumXValues((SpectrumStruct)sp)));
            }
            #endregion

            #region Create/delete nodes
            /// <summary>
            /// Units are scalars, while XValues is created with value rank 0, which OPC UA defines
            /// as one or more dimensions.
            /// </summary>
            public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
            {
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, parentNode, "XUnit", DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(getXUnit), null), null, true, VariableTypeIds.PropertyType, ValueRanks.Scalar, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, parentNode, "YUnit", DataTypeIds.String,
                    new VariableNodeExecuteable(new GetHandler(getYUnit), null), null, true, VariableTypeIds.PropertyType, ValueRanks.Scalar, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, parentNode, "XValues", DataTypeIds.Float,
                    new VariableNodeExecuteable(new GetHandler(getXValues), null), null, true, VariableTypeIds.PropertyType, 0, null));
            }

            public void DeleteNodeStructurer(IDataStore datastore)
            {
                datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements) { return (elements.Namespace == datastore.Namespace); }), true);
                m_createdNodes.RemoveAll(delegate (NodeId elements) { return (elements.Namespace == datastore.Namespace); });
            }
            #endregion
        }

        /// <summary>
        /// Decodes the shared spectrum register into an ID, two scaled Y-value arrays and one
        /// packed structure, caching the last good read.
        /// </summary>
        private class SpectrumResults : INodeStructureCreateable
        {
            IxraFenMonitor m_monitor = null;
            private List<NodeId> m_createdNodes = new List<NodeId>();
            private ModBusRegister[] m_reg = null;
            /// <summary>
            /// Starting at DateTime(1,1,1) makes sure the first LoadSpectrum call always reads the
            /// device.
            /// </summary>
            private DateTime m_lastSpectrumTimestamp = new DateTime(1, 1, 1);
            /// <summary>
            /// Holds the last successfully decoded spectrum. Until the first good read it is the
            /// struct's default value.
            /// </summary>
            private SpectrumStruct m_lastSpectrum;
            private DRAVAVANModbusTransport m_modbus_unit { get { if (m_monitor.ModbusTransport == null) throw new OpcException("No connection", StatusCodes.BadNotConnected); return m_monitor.ModbusTransport; } }

            public SpectrumResults(IxraFenMonitor monitor, ModBusRegister[] spectrum_reg)
            {
                m_reg = spectrum_reg;
                m_monitor = monitor;
            }

            private bool LoadSpectrum(int retries)
            {
                // A successful load less than 200 ms ago is reused without a device read. A failed
                // read does not move the timestamp, so the next call tries again while still
                // returning false.
                if ((DateTime.Now - m_lastSpectrumTimestamp).TotalMilliseconds < 200) return true;
                m_modbus_unit.ReadRegisters(m_reg, retries);
                if (m_reg[0].LastRead == null || m_reg[0].LastRead.Error != null || m_reg[0].LastRead.Value == null)
                {
                    Trace.TraceWarning("Couldn't fetch spectrum");
                    return false;
                }
                m_lastSpectrum = (SpectrumStruct)m_reg[0].LastRead.Value;
                m_lastSpectrumTimestamp = DateTime.Now;
                return true;
            }

            #region Getters/setters
            private DataValue getID(Dictionary<string, object> user_args)
            {
                if (!LoadSpectrum(m_monitor.MonitorConfiguration.Retries)) return new DataValue(StatusCodes.BadDataUnavailable);

                return new DataValue(new Variant(m_lastSpectrum.SpectrumNo));
            }

            /// <summary>
            /// Uses the first ValidLines entries, each multiplied by k1_factor.
            /// </summary>
            private DataValue getSpectrum1YValues(Dictionary<string, object> user_args)
            {
                if (!LoadSpectrum(m_monitor.MonitorConfiguration.Retries)) return new DataValue(StatusCodes.BadDataUnavailable);

                float[] spectrum = new float[(int)m_lastSpectrum.ValidLines];
                for (int i = 0; i < m_lastSpectrum.ValidLines; i++)
                    spectrum[i] = m_lastSpectrum.Spectrum[i] * m_lastSpectrum.k1_factor;

                return new DataValue(new Variant((object)spectrum));
            }

            /// <summary>
            /// Uses the entries from index ValidLines to the end, each multiplied by k2_factor,
            /// only when k2_factor is positive and such entries exist. For example, length 800 and
            /// ValidLines 400 give 400 values taken from indexes 400 to 799. Otherwise it returns a
            /// null DataValue rather than a status.
            /// </summary>
            private DataValue getSpectrum2YValues(Dictionary<string, object> user_args)
            {
                if (!LoadSpectrum(m_monitor.MonitorConfiguration.Retries)) return new DataValue(StatusCodes.BadDataUnavailable);

                if (m_lastSpectrum.k2_factor > 0 && m_lastSpectrum.ValidLines < m_lastSpectrum.Spectrum.Length)
                {
                    float[] spectrum = new float[m_lastSpectrum.Spectrum.Length - m_lastSpectrum.ValidLines];
                    for (int i = m_lastSpectrum.ValidLines; i < m_lastSpectrum.Spectrum.Length; i++)
                        spectrum[i - m_lastSpectrum.ValidLines] = m_lastSpectrum.Spectrum[i] * m_lastSpectrum.k2_factor;
                    return new DataValue(new Variant((object)spectrum));
                }
                else 
                    return null;
            }
            #endregion

            /// <summary>
            /// Returns null after a failed load, which getSpectrumResults turns into
            /// BadDataUnavailable.
            /// </summary>
            public Variant GetSpectrumStruture()
            {
                if (!LoadSpectrum(m_monitor.MonitorConfiguration.Retries)) return null;

                // Size is 10 header bytes plus 4 bytes per float. The header is a 2-byte
                // SpectrumNo, a 4-byte first count and a 4-byte second count. For example,
                // ValidLines 400, length 800 and k2_factor above 0 give 10 + 1600 + 1600 = 3210
                // bytes.
                ByteString bs = new byte[10 + (4 * (int)(m_lastSpectrum.ValidLines)) + ((m_lastSpectrum.k2_factor > 0 && m_lastSpectrum.ValidLines < m_lastSpectrum.Spectrum.Length) ? (4 * (m_lastSpectrum.Spectrum.Length - m_lastSpectrum.ValidLines)) : 0)];
                // The structure is tagged with the generic Structure type id, so readers must know
                // the layout from its field order.
                ExpandedNodeId extensionId = new ExpandedNodeId(new NodeId(DataTypeIds.Structure));
                int index = 0;
                // Field order is SpectrumNo, the first count, the first values, the second count,
                // then the second values; index advances through the buffer as each field is
                // written.
                Serialize.EncodeUInt16(m_lastSpectrum.SpectrumNo, bs.String, ref index);
                Serialize.EncodeInt32((int)m_lastSpectrum.ValidLines, bs.String, ref index);
                for (int i = 0; i < m_lastSpectrum.ValidLines; i++)
                    Serialize.EncodeSingle(m_lastSpectrum.Spectrum[i] * m_lastSpectrum.k1_factor, bs.String, ref index);
                if (m_lastSpectrum.k2_factor > 0 && m_lastSpectrum.ValidLines < m_lastSpectrum.Spectrum.Length)
                {
                    Serialize.EncodeInt32(m_lastSpectrum.Spectrum.Length - m_lastSpectrum.ValidLines, bs.String, ref index);
                    for (int i = m_lastSpectrum.ValidLines; i < m_lastSpectrum.Spectrum.Length; i++)
                        Serialize.EncodeSingle(m_lastSpectrum.Spectrum[i] * m_lastSpectrum.k2_factor, bs.String, ref index);
                }
                else
                {
                    // A zero count is still written so the layout always holds the second count
                    // field, even when there is no second spectrum.
                    Serialize.EncodeInt32(0, bs.String, ref index);
                }
                return new Variant(new ExtensionObject(bs, extensionId));
            }

            #region Create/delete nodes
            /// <summary>
            /// ID is a scalar UInt16, and both Y-value nodes use value rank 0 for float arrays.
            /// </summary>
            public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
            {
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, parentNode, "ID", DataTypeIds.UInt16,
                    new VariableNodeExecuteable(new GetHandler(getID), null), null, true, VariableTypeIds.PropertyType, ValueRanks.Scalar, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, parentNode, "Spectrum1YValues", DataTypeIds.Float,
                    new VariableNodeExecuteable(new GetHandler(getSpectrum1YValues), null), null, true, VariableTypeIds.PropertyType, 0, null));
                m_createdNodes.Add(NodeStructureCreator.CreateVariableNode(datastore, parentNode, "Spectrum2YValues", DataTypeIds.Float,
                    new VariableNodeExecuteable(new GetHandler(getSpectrum2YValues), null), null, true, VariableTypeIds.PropertyType, 0, null));
            }

            /// <summary>
            /// Removes only the ids in this data store's namespace, as the other classes do.
            /// </summary>
            public void DeleteNodeStructurer(IDataStore datastore)
            {
                datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements) { return (elements.Namespace == datastore.Namespace); }), true);
                m_createdNodes.RemoveAll(delegate(NodeId elements) { return (elements.Namespace == datastore.Namespace); });
            }
            #endregion
        }
    }
}

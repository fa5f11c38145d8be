/*
 * Exposes one 1x7x monitor as a node tree of its own. Initialize builds the offline nodes (Info,
 * communication configuration, Setup, ImportMSE, ExportMSE, firmware flashing). The first client
 * session starts a background worker that opens the link, learns the monitor's CCW, loads the
 * matching definition, adds Flash nodes for its sectors and only then publishes the transport.
 * Closing the last session or disposing tears the link down again. The worker and the disconnect
 * coordinate through m_lockObject and two events: m_connect_wait asks the worker to stop, and
 * m_connect_procedure tells waiters the attempt has ended. Flash variables and methods work only
 * while connected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

using Opc.Types;
using Opc.Utilities;

using DRAVAVAN;
using DRAVAVAN.Protocol;
using DRAVAVAN.ServerSettings;
using Argument = Opc.Types.Argument;

namespace Opc.Driver.FenlaRo
{
    /// <summary>
    /// A 1x7x (FenlaRo) monitor as a data store, the counterpart of IxraFenMonitor. It reaches the
    /// monitor through Protocol1x7xTransportProtocol over the configured transport, loads the 1x7x
    /// definition of the monitor's CCW and shows the monitor under /Objects/Monitor: Info, Setup,
    /// ImportMSE, ExportMSE, the Flash sectors of the definition and the FirmwareFlashProgram.
    /// </summary>
    public class FenlaRoMonitor : DataStoreMemory, IDriverDataStore
    {
        /// <summary>
        /// The setup code that opens (first value not 0) or closes the factory sector for
        /// ImportMSE, as MonitorControlPlugin sends it before an offline import.
        /// </summary>
        private const int SETUP_FACTORY = 26;

        /// <summary>
        /// The setter replaces the transport and, if a protocol already exists, points it at the
        /// new one. The value must implement IOpcAutonomousEventTransport, or the cast throws.
        /// </summary>
        public IOpcTransport Transport
        {
            get => m_transport;
            set
            {
                using (TimedLock.Lock(m_lockObject))
                {
                    m_transport = value;

                    if (m_protocol_transport != null)
                    {
                        m_protocol_transport.Transport = (IOpcAutonomousEventTransport)value;
                    }
                }
            }
        }

        public int ID => m_ConfigurationReference.ID;

        public Protocol1x7xTransportProtocol ProtocolTransport => m_protocol_transport;
        public Protocol1x7xXmlDefinitions CcwXml => m_ccw_xml;

        public string CCW => m_CCW;
        public NodeId RootNodeId => m_rootId;
        public MonitorConfiguration MonitorConfiguration => m_ConfigurationReference;
        public bool ConnectProcedureIsRunning => m_connect_procedure_is_running;
        public bool IsConnected => m_isConnected;
        public bool FactoryIsOpen => m_factoryIsOpen;
        public bool IsStreaming => m_isStreaming;
        public bool IsRecievingGarbage => m_isRecievingGarbage;

        private MonitorConfiguration m_ConfigurationReference;
        private ITransportFactory m_transportFactory;
        private IOpcTransport m_transport;
        private Protocol1x7xTransportProtocol m_protocol_transport;
        private Protocol1x7xXmlDefinitions m_ccw_xml;
        private string m_CCW;
        private NodeId m_rootId;

        /// <summary>
        /// The Flash nodes and the CCW they were made for.
        /// </summary>
        private List<NodeId> m_flashNodes = new List<NodeId>();
        /// <summary>
        /// The CCW for which m_flashNodes were built. It stays null until the first load and is
        /// left alone by DisconnectPhysicalConnection, which lets InitializeFlashNodes skip the
        /// rebuild.
        /// </summary>
        private string m_flashNodesCCW;

        /// <summary>
        /// Set by DisconnectPhysicalConnection to stop the worker. The worker waits on it between
        /// retries and tests it again before publishing. BeginConnectPhysical resets it.
        /// </summary>
        private ManualResetEvent m_connect_wait = new ManualResetEvent(false);
        private bool m_connect_procedure_is_running;
        /// <summary>
        /// Signalled when no connect attempt is running. It starts unsignalled, so a wait before
        /// any connect lasts the full timeout.
        /// </summary>
        private ManualResetEvent m_connect_procedure = new ManualResetEvent(false);

        private MonitorInfo m_monitorInfoNodes;
        private CommunicationConfigurationNode m_CommunicationConfigurationNodes;
        private FirmwareFlashProgram m_flashProgram;

        private bool m_isConnected;
        private bool m_isDisposed;
        private bool m_factoryIsOpen;
        private bool m_isStreaming;
        private bool m_isRecievingGarbage;

        /// <summary>
        /// Without a transport factory the monitor makes its link itself from the configuration.
        /// </summary>
        public FenlaRoMonitor(MonitorConfiguration configurationReference, ushort namespaceIndex, ITransportFactory transportFactory) : base("http://CHT1051-opcserver/fenlaromonitor", namespaceIndex)
        {
            // The configuration ID suffix gives each monitor's store a distinct name.
            Name = "http://CHT1051-opcserver/fenlaromonitor" + configurationReference.ID;

            m_ConfigurationReference = configurationReference;
            m_transportFactory = transportFactory;
            m_monitorInfoNodes = new MonitorInfo(this);
            m_CommunicationConfigurationNodes = new CommunicationConfigurationNode(this.m_ConfigurationReference.ID);
        }

        //------------------

        public bool WaitForConnection(int timeout)
        {
            if (m_isConnected)
            {
                return true;
            }

            if (m_isDisposed)
            {
                return false;
            }

            // This wait ends when the attempt ends, not only on success: true means the worker
            // finished, and IsConnected tells the outcome.
            return m_connect_procedure.WaitOne(timeout);
        }

        //------------------

        /// <summary>
        /// The link from the transport factory, or else the TCP link to the configuration's TcpUrl
        /// or its serial port (from port 1000 on the pipe "COM" + port, as for Modbus monitors).
        /// </summary>
        private IOpcTransport CreateTransport()
        {
            if (m_transportFactory != null)
            {
                // A factory, when given, overrides the configuration's communication type
                // entirely.
                return m_transportFactory.CreateSharedTransport(m_ConfigurationReference);
            }

            switch (m_ConfigurationReference.getCommunication())
            {
                case CommunicationTypes.TCP:
                    return new SharedTransport(new TcpPort(m_ConfigurationReference.TcpUrl));
                case CommunicationTypes.RS232:
                case CommunicationTypes.RS485:
                    // Example: ComPort 1002 opens the pipe "COM1002", while ComPort 3 opens serial
                    // port 3 at the configured baud rate.
                    return new SharedTransport(m_ConfigurationReference.ComPort >= 1000 ?
                        (IOpcTransport)new PipeCommunication("COM" + m_ConfigurationReference.ComPort) :
                        new SerialCommunication(m_ConfigurationReference.ComPort, (uint)m_ConfigurationReference.ComBaudrate));
                default:
                    // Any other communication type fails here, inside the worker's transport
                    // setup.
                    throw new NotImplementedException("Communication type: " + m_ConfigurationReference.ComType + ", not yet supported");
            }
        }

        /// <summary>
        /// Loads the 1x7x definition from the CCWs folder beside this assembly. As with the Modbus
        /// definitions, the CCWs that share their first three digits share one file: "2510" loads
        /// "Protocol1x7x_251x.xml".
        /// </summary>
        private static Protocol1x7xXmlDefinitions LoadCCWFromFile(string ccw)
        {
            // Normalises to exactly four characters: "25" becomes "0025" (file
            // Protocol1x7x_002x.xml), and "25107" is cut to "2510".
            ccw = ccw.PadLeft(4, '0').Substring(0, 4);
            string filename = Path.Combine(Path.GetDirectoryName(typeof(FenlaRoMonitor).Assembly.Location), "CCWs", "Protocol1x7x_" + ccw.Substring(0, 3) + "x.xml");
            if (!File.Exists(filename))
            {
                Trace.TraceError("CCW file: " + ccw + ", for monitor, not found");
                // Callers catch this and log it; DoForceCCW then clears the forced CCW, and the
                // worker gives up the attempt.
                throw new Exception("Couldn't find ccw: " + ccw);
            }

            Protocol1x7xXmlDefinitions ccw_xml = new Protocol1x7xXmlDefinitions();
            ccw_xml.LoadFile(filename);
            return ccw_xml;
        }

        /// <summary>
        /// Takes the definition and makes the Flash nodes for it. Reconnecting to a monitor of the
        /// same CCW keeps the nodes and their ids.
        /// </summary>
        private void InitializeFlashNodes(string ccw, Protocol1x7xXmlDefinitions ccw_xml)
        {
            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                // The definition is always replaced, even when the existing nodes are kept below.
                m_CCW = ccw;
                m_ccw_xml = ccw_xml;

                if (m_flashNodesCCW == ccw)
                {
                    return;
                }

                // Removes the old Flash folder and everything under it, since a new CCW can have
                // different sectors.
                DeleteNodes(m_flashNodes, true);
                m_flashNodes.Clear();

                NodeId flashId = NodeStructureCreator.CreateObjectNode(this, m_rootId, "Flash", ObjectTypeIds.FolderType);
                m_flashNodes.Add(flashId);
                foreach (FlashSector sector in ccw_xml.FlashSectors.Values)
                {
                    // A sector without arguments gets no folder.
                    if (sector.Arguments.Count <= 0)
                    {
                        continue;
                    }
                    NodeId sectorId = NodeStructureCreator.CreateObjectNode(this, flashId, sector.Name, ObjectTypeIds.FolderType);
                    m_flashNodes.Add(sectorId);
                    CreateFlashNodes(sectorId, sector, sector);
                }
                m_flashNodesCCW = ccw;

                // Tells clients that the tree under the monitor root changed, so they can browse
                // the new nodes.
                MasterDataStore.Events.PostModelChangeEvent("CCW Loaded", m_rootId, new NodeId(ObjectTypeIds.BaseObjectType), ModelChangeStructureVerbMask.ReferenceAdded);
            }
        }

        /// <summary>
        /// One variable per visible argument, read from and written to the monitor's flash; an
        /// argument made of other arguments becomes a folder of them.
        /// </summary>
        private void CreateFlashNodes(NodeId parent, FlashSector sector, ArgumentContainer container)
        {
            foreach (DRAVAVAN.Protocol.Argument arg in container)
            {
                if (!arg.Visible)
                {
                    continue;
                }
                Type type = arg.GetPrimitiveType();
                // No primitive type means a composite argument. It is passed back in as the
                // container, so its children land in its folder.
                if (type == null)
                {
                    NodeId folderId = NodeStructureCreator.CreateObjectNode(this, parent, arg.Name, ObjectTypeIds.FolderType);
                    m_flashNodes.Add(folderId);
                    CreateFlashNodes(folderId, sector, arg);
                    continue;
                }
                // A float maps to Float, and every other type maps by its type name, e.g. Int32 to
                // DataTypeIds.Int32. Enum.Parse throws if no member has that name.
                DataTypeIds opc_type = type == typeof(float) ? DataTypeIds.Float : (DataTypeIds)System.Enum.Parse(typeof(DataTypeIds), type.Name);
                // The lambdas capture this sector and argument, so each variable reads and writes
                // its own value. The last parameter is the array length, or -1 for a scalar.
                m_flashNodes.Add(NodeStructureCreator.CreateVariableNode(this, parent, arg.Name, opc_type,
                    new VariableNodeExecuteable(user_args => ReadFlashValue(sector, arg), (value, user_args) => WriteFlashValue(sector, arg, value)),
                    null, false, VariableTypeIds.PropertyType, arg.GetEmptyPrimitiveArray() != null ? arg.ArrayLength : -1));
            }
        }

        private DataValue ReadFlashValue(FlashSector sector, DRAVAVAN.Protocol.Argument arg)
        {
            if (!m_isConnected)
            {
                throw new OpcException("Not connected", StatusCodes.BadNotConnected);
            }

            ArgumentValueContainer values;
            StatusCodes err;
            // Every read fetches the whole sector from the device and then picks out this
            // argument's value.
            if (!Protocol1x7xFunctions.LoadFlashSectorFromDevice(m_protocol_transport, m_ccw_xml, (short)m_ConfigurationReference.MonitorAddress,
                m_ConfigurationReference.ResponseTimeoutInMilliseconds, m_ConfigurationReference.Retries, sector, out values, out err))
            {
                throw new OpcException("Couldn't read flash", err);
            }

            return new DataValue(new Variant(values[arg].Value));
        }

        /// <summary>
        /// Reads the sector, changes the one value and writes the sector back as ImportMSE does it:
        /// the type id at byte 0 and the checksum over bytes 4 onward at byte 2.
        /// </summary>
        private void WriteFlashValue(FlashSector sector, DRAVAVAN.Protocol.Argument arg, Variant value)
        {
            if (!m_isConnected)
            {
                throw new OpcException("Not connected", StatusCodes.BadNotConnected);
            }

            short address = (short)m_ConfigurationReference.MonitorAddress;
            int timeout = m_ConfigurationReference.ResponseTimeoutInMilliseconds;
            int retries = m_ConfigurationReference.Retries;

            ArgumentValueContainer values;
            StatusCodes err;
            // The whole sector is read first, so the write-back keeps every other argument as the
            // device holds it.
            if (!Protocol1x7xFunctions.LoadFlashSectorFromDevice(m_protocol_transport, m_ccw_xml, address, timeout, retries, sector, out values, out err))
            {
                throw new OpcException("Couldn't read flash", err);
            }

            Array array = arg.GetEmptyPrimitiveArray();
            // Array arguments convert to the array type; scalars convert to their primitive type
            // with invariant culture.
            values[arg].Value = array != null ? value.ToType(array.GetType()) : value.ToType(arg.GetPrimitiveType(), CultureInfo.InvariantCulture);

            byte[] data = new byte[sector.GetArgumentsSize()];
            // The arguments are encoded first, then the header is added. The checksum covers bytes
            // 4 onward, so it must come after EncodeData but does not depend on the type id.
            Protocol1x7xXmlDefinitions.EncodeData(values, ref data, 0, true);
            Protocol1x7x.EncodeValue(ref data, 0, (ushort)sector.TypeId);
            Protocol1x7x.EncodeValue(ref data, 2, Protocol1x7x.CalculateChecksum(0, data, 4, data.Length - 4));

            // The unlock comes first. If it fails, nothing is written and no lock is sent.
            if (!Protocol1x7xFunctions.DoFlashUnlock(m_protocol_transport, m_ccw_xml, address, timeout, retries))
            {
                throw new OpcException("Couldn't unlock flash", StatusCodes.BadDeviceFailure);
            }
            try
            {
                // The counter goes up before the attempt, so failed writes are counted too.
                m_monitorInfoNodes.DeviceWrites++;
                if (!Protocol1x7xFunctions.FlashWrite(m_protocol_transport, m_ccw_xml, address, timeout, retries, sector, data))
                {
                    throw new OpcException("Couldn't write flash", StatusCodes.BadCommunicationError);
                }
            }
            finally
            {
                // Once unlocked, the flash is always locked again, even when the write throws.
                Protocol1x7xFunctions.DoFlashLock(m_protocol_transport, m_ccw_xml, address, timeout, retries);
            }
        }

        //--------------------------------------------

        public override void Initialize()
        {
            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                base.Initialize();

                // allways initilalize offline nodes
                InitializeOfflineNodes();
            }
        }

        public override bool CreateClientSession(NodeId sessionId)
        {
            bool ret = base.CreateClientSession(sessionId);

            // Every new session asks for a connection; BeginConnectPhysical ignores the call when
            // one exists or is being made.
            BeginConnectPhysical();

            return ret;
        }

        public override bool CloseClientSession(NodeId sessionId)
        {
            bool ret = base.CloseClientSession(sessionId);

            // The physical link is kept open only while at least one session exists.
            if (m_masterstore.ActiveSessions.Count == 0)
            {
                DisconnectPhysicalConnection();
            }

            return ret;
        }

        /// <summary>
        /// Uses the configured forced CCW only when no definition is loaded yet. On failure the
        /// forced CCW is cleared, so later connects ask the monitor.
        /// </summary>
        private void DoForceCCW()
        {
            // Only applies before any definition is loaded. A later connect with a definition
            // already in place keeps that definition.
            if (m_ConfigurationReference.isForceCCWValid() && m_ccw_xml == null)
            {
                try
                {
                    InitializeFlashNodes(m_ConfigurationReference.ForceCCW, LoadCCWFromFile(m_ConfigurationReference.ForceCCW));
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("Couldn't load forced ccw " + m_ConfigurationReference.ForceCCW + ": " + e.Message);
                    // Clearing the forced CCW changes the shared configuration object, so the
                    // fetch from the monitor is used from then on.
                    m_ConfigurationReference.ForceCCW = "";
                }
            }
        }

        /// <summary>
        /// Starts a background connect unless already connected, disposed or connecting.
        /// </summary>
        public void BeginConnectPhysical()
        {
            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                try
                {
                    // This guard and the flag below are both under the lock, so two sessions
                    // opening at once start only one worker.
                    if (m_isConnected || m_isDisposed || m_connect_procedure_is_running)
                    {
                        return;
                    }

                    m_connect_procedure_is_running = true;

                    // Both events are reset before the worker starts, so a stale stop request
                    // cannot end it and waiters block until this attempt ends.
                    m_connect_wait.Reset();
                    m_connect_procedure.Reset();

                    // Loading the forced CCW here lets the worker see m_ccw_xml and skip asking
                    // the monitor.
                    DoForceCCW();

                    ThreadPool.QueueUserWorkItem(connectPhysicalThread);
                }
                catch (Exception e)
                {
                    // On failure the attempt is marked over, so WaitForConnection does not block
                    // for nothing.
                    m_connect_procedure_is_running = false;
                    m_connect_procedure.Set();

                    Trace.TraceError("Error in BeginConnectPhysical: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Opens the link and, unless a definition is loaded, asks the monitor for its CCW, retrying
        /// every 2 s until it answers; then loads the definition and publishes the link.
        /// </summary>
        private void connectPhysicalThread(object state)
        {
            bool noResponse = false;
            Protocol1x7xTransportProtocol new_protocol_transport = null;

            try
            {
                Trace.WriteLine("Connecting physical 1x7x");

                IOpcAutonomousEventTransport new_transport;
                try
                {
                    // If the transport cannot be made, the attempt ends here. The finally still
                    // signals m_connect_procedure.
                    new_transport = new AutonomousEventTransport(CreateTransport());
                    new_protocol_transport = new Protocol1x7xTransportProtocol(new_transport);
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("Couldn't initialize protocol: " + e.Message);
                    return;
                }

                // Starts from the CCW of the definition already loaded, if there is one, for use
                // when the fetch is skipped.
                string ccw = m_CCW;
                while (true)
                {
                    if (m_isDisposed)
                    {
                        new_transport.Dispose();
                        return;
                    }

                    try
                    {
                        // Opens on every round. On a break the protocol stays open and is
                        // published below.
                        new_protocol_transport.Open();
                        if (m_ccw_xml != null)
                        {
                            break;
                        }
                        // Example: a monitor that answers with a valid CCW such as "2510" ends the
                        // loop; an invalid answer is traced and retried.
                        ccw = new_protocol_transport.FetchCCW((short)m_ConfigurationReference.MonitorAddress, m_ConfigurationReference.ResponseTimeoutInMilliseconds, m_ConfigurationReference.Retries);
                        if (MonitorConfiguration.CCWisValid(ccw))
                        {
                            break;
                        }
                        Trace.WriteLine("No ccw from monitor");
                    }
                    catch (Exception e)
                    {
                        // Logged only the first time, so a monitor that stays offline does not
                        // flood the trace.
                        if (!noResponse)
                        {
                            Trace.TraceWarning("Couldn't connect to transport - retrying, Error: " + e.Message);
                        }
                        noResponse = true;
                    }

                    // Closes between tries, so the port is free while the worker waits.
                    new_protocol_transport.Close();
                    // Returns true only when DisconnectPhysicalConnection has set the event, which
                    // aborts the attempt; otherwise the loop retries after 2 s.
                    if (m_connect_wait.WaitOne(2000))
                    {
                        new_transport.Dispose();
                        return;
                    }
                }

                if (m_ccw_xml == null)
                {
                    try
                    {
                        // Done outside the lock, because loading the file and building nodes can
                        // take a while.
                        InitializeFlashNodes(ccw, LoadCCWFromFile(ccw));
                    }
                    catch (Exception e)
                    {
                        Trace.TraceWarning("Couldn't load monitor ccw: " + e.Message);
                        new_transport.Dispose();
                        return;
                    }
                }

                using (TimedLock lck = TimedLock.Lock(m_lockObject))
                {
                    // Checked again under the lock, because a disconnect or dispose may have
                    // happened while the CCW was loading. WaitOne(0) tests the event without
                    // waiting.
                    if (m_isDisposed || m_connect_wait.WaitOne(0))
                    {
                        new_transport.Dispose();
                        return;
                    }

                    // Subscribes before publishing, so no frame after the connection goes unseen
                    // by the status flags.
                    new_protocol_transport.MessageRecieved += ProtocolTransport_MessageRecieved;
                    m_transport = new_transport;
                    m_protocol_transport = new_protocol_transport;
                    m_isConnected = true;

                    Trace.WriteLine("1x7x physical connection created");
                }
            }
            catch (Exception e)
            {
                // Any unexpected error leaves the monitor disconnected.
                m_isConnected = false;
                Trace.TraceError("Error in ConnectPhysicalThread: " + e.Message);
            }
            finally
            {
                // Always runs, so the flag clears and waiters wake whatever path the worker took.
                m_connect_procedure_is_running = false;
                m_connect_procedure.Set();
            }
        }

        /// <summary>
        /// Every frame the monitor sends comes here too: a stream frame tells that the monitor
        /// streams, any other frame that it does not, and bytes that make no frame are garbage.
        /// </summary>
        private void ProtocolTransport_MessageRecieved(object sender, Protocol1x7xTransportProtocol.MessageCompletedEventArgs e)
        {
            // Updated on every frame, so one good frame clears the garbage flag.
            m_isRecievingGarbage = e.Error is DecodingException;
            // A local copy, because a disconnect can set the field to null between the check and
            // the use.
            Protocol1x7xXmlDefinitions ccw_xml = m_ccw_xml;
            if (e.Result != null && ccw_xml != null)
            {
                // If the definition has no device_stream message, streaming stays false.
                m_isStreaming = ccw_xml.Messages.ContainsKey("device_stream") && e.Result.cmd == ccw_xml.Messages["device_stream"].Value;
            }
        }

        /// <summary>
        /// Tears down the link and forgets the loaded definition, so the next connect asks the
        /// monitor for its CCW again.
        /// </summary>
        public void DisconnectPhysicalConnection()
        {
            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                try
                {
                    // Set first, so a worker in its retry wait or before publishing stops instead
                    // of installing a transport.
                    m_connect_wait.Set();

                    Trace.WriteLine("Disconnecting 1x7x connection");

                    if (m_protocol_transport != null)
                    {
                        // Unsubscribes before closing, so no late frame changes the status flags.
                        m_protocol_transport.MessageRecieved -= ProtocolTransport_MessageRecieved;
                        m_protocol_transport.Close();
                        m_protocol_transport = null;
                    }

                    if (m_transport != null)
                    {
                        m_transport.Dispose();
                        m_transport = null;
                    }

                    m_ccw_xml = null;
                    // A new connection starts with the factory sector closed, so ImportMSE skips
                    // it until Setup opens it again.
                    m_factoryIsOpen = false;

                    // Waits at most 1 s for a running worker to finish, while holding the lock.
                    if (m_connect_procedure_is_running && !m_connect_procedure.WaitOne(1000))
                    {
                        Trace.TraceWarning("Connect procedure didn't finish in time");
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("Error in DisconnectPhysicalConnection: " + e.Message);
                }
                finally
                {
                    // Always cleared, even if closing the link throws.
                    m_isConnected = false;
                }
            }
        }

        //----------------------------------

        private void InitializeOfflineNodes()
        {
            Trace.WriteLine("Initializing 1x7x offline nodes");
            // create the root node.
            m_rootId = NodeStructureCreator.CreateObjectNode(this, new NodeId(ObjectIds.ObjectsFolder), "Monitor", ObjectTypeIds.BaseObjectType);

            m_CommunicationConfigurationNodes.CreateNodeStructure(this, m_rootId);

            // Create node for monitor info
            m_monitorInfoNodes.CreateNodeStructure(this, m_rootId);

            // Setup takes a code and an array of Int32 values and returns nothing.
            NodeStructureCreator.CreateMethodNode(this,
                m_rootId,
                "Setup",
                new Argument[]
                {
                    new Argument("setup", DataTypeIds.Int32),
                    new Argument("values", DataTypeIds.Int32, true)
                },
                null,
                new MethodNodeExecuteable(SetupMethod)
            );

            m_flashProgram = new FirmwareFlashProgram(this);
            m_flashProgram.CreateNodeStructure(this, m_rootId);

            // One argument object serves as ImportMSE's input and ExportMSE's output, with the
            // same name and type.
            Argument msecontent_argument = new Argument("msecontent", DataTypeIds.String);

            NodeStructureCreator.CreateMethodNode(
                this,
                m_rootId,
                "ImportMSE",
                new Argument[]
                {
                    msecontent_argument
                },
                new Argument[]
                {
                    new Argument("FlashedSectors", DataTypeIds.String, true),
                    new Argument("FlashedSectorsStatus", DataTypeIds.String, true)
                },
                new MethodNodeExecuteable(ImportMSEMethod)
            );

            NodeStructureCreator.CreateMethodNode(
                this,
                m_rootId,
                "ExportMSE",
                null,
                new Argument[]
                {
                    msecontent_argument
                },
                new MethodNodeExecuteable(ExportMSEMethod)
            );

            // Lets clients know the offline structure now exists under the Objects folder.
            this.MasterDataStore.Events.PostModelChangeEvent("Offline Structure Loaded", new NodeId(ObjectIds.ObjectsFolder), new NodeId(ObjectTypeIds.BaseObjectType), ModelChangeStructureVerbMask.ReferenceAdded);
        }

        //------------------------------

        /// <summary>
        /// Sends the setup code and its values, each a big-endian 32-bit number; the monitor
        /// acknowledges with status 0.
        /// </summary>
        private Variant[] SetupMethod(Variant[] args)
        {
            // Argument checks come before the connection check, so a bad call fails the same way
            // online and offline.
            if (args == null || args.Length != 2)
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }

            int setup;
            int[] values;

            try
            {
                // A value that cannot convert is reported as a missing argument, not as a type
                // error.
                setup = args[0].ToInt32(null);
                values = (int[])args[1].ToType(typeof(int[]), null);
            }
            catch
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }

            if (!m_isConnected)
            {
                throw new OpcException("Not connected", StatusCodes.BadNotConnected);
            }

            // Example: setup 26 with values {1} makes an 8-byte payload, with 26 at offset 0 and 1
            // at offset 4.
            byte[] data = new byte[(values.Length + 1) * sizeof(int)];
            Protocol1x7x.EncodeValue(ref data, 0, setup);
            for (int i = 0; i < values.Length; i++)
            {
                Protocol1x7x.EncodeValue(ref data, (i + 1) * sizeof(int), values[i]);
            }

            byte[] response;
            DateTime source;
            // Sends host_setup and expects device_acknowledge. A failed send, a reply under 4
            // bytes or a non-zero first word all count as a refusal. The test against 0 holds in
            // either byte order.
            if (!m_protocol_transport.EncodeAndSendRequest((short)m_ConfigurationReference.MonitorAddress, (ushort)m_ccw_xml.Messages["host_setup"].Value, data,
                    (ushort)m_ccw_xml.Messages["device_acknowledge"].Value, out response, m_ConfigurationReference.ResponseTimeoutInMilliseconds, m_ConfigurationReference.Retries, out source)
                || response == null || response.Length < 4 || BitConverter.ToInt32(response, 0) != 0)
            {
                throw new OpcException("Monitor refused setup " + setup, StatusCodes.BadDeviceFailure);
            }

            // The factory state changes only after the monitor accepted the setup. An empty value
            // array counts as closing.
            if (setup == SETUP_FACTORY)
            {
                m_factoryIsOpen = values.Length > 0 && values[0] != 0;
            }

            return null;
        }

        /// <summary>
        /// Writes the MSE's sectors to the monitor, the factory sector only while the factory is
        /// open, and returns each sector's status.
        /// </summary>
        private Variant[] ImportMSEMethod(Variant[] args)
        {
            if (args == null || args.Length != 1)
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }

            string msecontent;

            try
            {
                msecontent = args[0].ToString(null);
            }
            catch (Exception)
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }

            try
            {
                // Collects one entry per sector, pairing the sector name with its status text.
                var file_list = new LinkedList<KeyValuePair<string, string>>();

                // Passes the current factory state, which decides whether the factory sector is
                // written.
                Protocol1x7xFunctions.ImportMSE(m_protocol_transport, m_ccw_xml, (short)m_ConfigurationReference.MonitorAddress, m_ConfigurationReference.ResponseTimeoutInMilliseconds,
                    m_ConfigurationReference.Retries, msecontent, m_factoryIsOpen, file_list, null);

                // Returns two parallel arrays: names first, statuses second, in the same order as
                // the list.
                return new Variant[] { new Variant(file_list.Select(item => item.Key).ToArray()), new Variant(file_list.Select(item => item.Value).ToArray()) };
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Error during ImportMSEMethod: " + e.Message);
                // Any failure, including a malformed MSE, reaches the client as BadInternalError
                // with the cause attached.
                throw new OpcException("Error during function", StatusCodes.BadInternalError, e);
            }
        }

        private Variant[] ExportMSEMethod(Variant[] args)
        {
            try
            {
                string msecontent;

                Protocol1x7xFunctions.ExportMSE(m_protocol_transport, m_ccw_xml, (short)m_ConfigurationReference.MonitorAddress, m_ConfigurationReference.ResponseTimeoutInMilliseconds,
                    m_ConfigurationReference.Retries, out msecontent, null);

                // The MSE text is returned as the single output argument.
                return new Variant[] { new Variant(msecontent) };
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Error during ExportMSEMethod: " + e.Message);
                throw new OpcException("Error during function", StatusCodes.BadInternalError, e);
            }
        }

        //----------------------------------------------

        /// <summary>
        /// Status words are a Modbus matter: a 1x7x monitor has none.
        /// </summary>
        public void GetDecodeArgument(NodeId id, out int offset, out int length, out int array_size, out uint bitmask, out string datatype)
        {
            // Always throws, so every caller must handle BadNotSupported for this store.
            throw new OpcException("No status words on a 1x7x monitor", StatusCodes.BadNotSupported);
        }

        public NodeId[] GetNodeIds(byte[] command)
        {
            throw new OpcException("No status words on a 1x7x monitor", StatusCodes.BadNotSupported);
        }

        //---------------------

        public override void Dispose()
        {
            // Set before disconnecting so a running connect worker exits instead of publishing a
            // new transport.
            m_isDisposed = true;

            // Tears the link down before the nodes are removed, so no worker or event touches a
            // store that is going away.
            DisconnectPhysicalConnection();

            if (m_rootId != null)
            {
                try
                {
                    // Unlinks the monitor root from the Objects folder. A failure here is ignored,
                    // so Dispose always reaches base.Dispose.
                    m_masterstore.RemoveReference(new NodeId(ObjectIds.ObjectsFolder), m_rootId, false);
                }
                catch
                {
                }
            }

            base.Dispose();
        }
    }
}

/*
 * Exposes one Modbus monitor, over RTU or TCP, as an OPC address space that the base store holds
 * in memory. Initialize builds the nodes that exist without a device. Each new client session
 * starts a thread-pool connect attempt that retries until the device answers, reads its CCW unless
 * one is forced or already loaded, loads the matching register definition file and builds
 * type-specific nodes. Reads and writes send nodes found in m_modbusMap to the device and pass all
 * other nodes to the base store. Closing the last session or calling Dispose tears the link down.
 * m_lockObject guards shared state, and two events coordinate cancelling and waiting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Opc;

using Opc.Types;
using Opc.Utilities;

using DRAVAVAN;
using DRAVAVAN.ServerSettings;

using ModBusCommunication;
using System.IO;

using System.Xml.XPath;

namespace Opc.Driver.IxraFen
{
    /// <summary>
    /// Holds its nodes in memory through the base store and routes the register-backed nodes to the
    /// device through m_modbus_transport.
    /// </summary>
    public class IxraFenMonitor : DataStoreMemory, DRAVAVAN.IDriverDataStore
    {
        /// <summary>
        /// The getter reads the field without taking the lock. The setter swaps the raw transport
        /// under the lock and, once a Modbus transport exists, gives it the same transport, so both
        /// layers refer to one channel.
        /// </summary>
        public IOpcTransport Transport
        {
            get => m_transport;
            set
            {
                using (TimedLock.Lock(m_lockObject))
                {
                    m_transport = value;

                    if (m_modbus_transport != null)
                    {
                        m_modbus_transport.Transport = value;
                    }
                }
            }
        }

        public int ID => m_ConfigurationReference.ID;

        public DRAVAVANModbusTransport ModbusTransport => m_modbus_transport;
        public DRAVAVANModbusCCW ModbusCCW => m_modbus_ccw;

        /// <summary>
        /// Each access builds a new factory instance, so no factory state is kept between connect
        /// attempts.
        /// </summary>
        public static TransportFactory TransportFactory => new TransportFactory();

        protected DRAVAVANModbusTransport m_modbus_transport;
        protected DRAVAVANModbusCCW m_modbus_ccw;
        protected NodeId m_rootId;
        /// <summary>
        /// Maps each register variable node built by CreateCCWNodes to its register. ReadNodeValues
        /// and WriteNodeValues use it to decide which nodes go to the device, and GetNodeIds and
        /// GetDecodeArgument look registers up in it.
        /// </summary>
        protected Dictionary<NodeId, ModBusRegister> m_modbusMap = new Dictionary<NodeId, ModBusRegister>();
        protected MonitorConfiguration m_ConfigurationReference;
        /// <summary>
        /// Set by InitializeTypeSpecifiqueNodes and reset to "" when that fails. LoginFactoryMethod
        /// passes the current value to FactoryConfig.
        /// </summary>
        protected string m_CCW;

        protected FactoryConfig m_factory = null;
        /// <summary>
        /// Holds the node set built for the current monitor type. InitializeTypeSpecifiqueNodes
        /// keeps it when neither CCW nor type changed, and OverrideAttribute checks its concrete
        /// type.
        /// </summary>
        protected IMonitorSpecifiqueNodes m_monitor_specifique_nodes = null;

        public string CCW => m_CCW;

        private string m_monitorType;
        public string MonitorType => m_monitorType;

        /// <summary>
        /// Cancel signal for a connect attempt. DisconnectPhysicalConnection sets it, the connect
        /// worker waits on it for two seconds between retries and returns as soon as it is set, and
        /// BeginConnectPhysical resets it before a new attempt.
        /// </summary>
        private ManualResetEvent m_connect_wait = new ManualResetEvent(false);
        /// <summary>
        /// True from the moment BeginConnectPhysical queues a worker until that worker's finally
        /// block runs.
        /// </summary>
        private bool m_connect_procedure_is_running;
        /// <summary>
        /// Reset when an attempt starts and set when it ends, whether the attempt connected or not.
        /// WaitForConnection and DisconnectPhysicalConnection block on it.
        /// </summary>
        private ManualResetEvent m_connect_procedure = new ManualResetEvent(false);

        public NodeId RootNodeId => m_rootId;
        public MonitorConfiguration MonitorConfiguration => m_ConfigurationReference;
        public bool ConnectProcedureIsRunning => m_connect_procedure_is_running;
        public bool IsConnected => m_isConnected;

        /// <summary>
        /// Monitor info nodes. WriteNodeValues increments its DeviceWrites counter once for each
        /// batch sent to the device.
        /// </summary>
        private MonitorInfo m_monitorInfoNodes;
        private CommunicationConfigurationNode m_CommunicationConfigurationNodes;

        private IOpcTransport m_transport;
        /// <summary>
        /// Set to true only at the end of a successful connect, under the lock. A disconnect or an
        /// error in the connect worker clears it.
        /// </summary>
        private bool m_isConnected;
        /// <summary>
        /// Set first thing in Dispose, so that the connect loop and BeginConnectPhysical stop
        /// starting new work.
        /// </summary>
        private bool m_isDisposed;
        private FirmwareFlashProgram m_flashProgram;

        /// <summary>
        /// Only stores the configuration and builds helper objects. No node is created until
        /// Initialize runs.
        /// </summary>
        public IxraFenMonitor(MonitorConfiguration configurationReference, ushort namespaceIndex) : base("http://CHT1051-opcserver/ixrafenmonitor", namespaceIndex)
        {
            // Appending the configuration ID gives each monitor store its own name.
            Name = "http://CHT1051-opcserver/ixrafenmonitor" + configurationReference.ID;

            // This is a static setting, so it changes HexValue formatting for the whole process,
            // including the strings produced by ConvertModBusValueToOpc.
            HexValue.UsePrefix = false;

            m_ConfigurationReference = configurationReference;
            m_monitorInfoNodes = new MonitorInfo(this, m_ConfigurationReference);
            // The communication configuration nodes are keyed only by the monitor ID. They are
            // added to the tree later, in InitializeOfflineNodes.
            m_CommunicationConfigurationNodes = new CommunicationConfigurationNode(this.m_ConfigurationReference.ID);
        }

        //------------------

        public bool WaitForConnection(int timeout)
        {
            // Returns true at once when connected and false once disposed. Otherwise it blocks on
            // m_connect_procedure for up to timeout milliseconds. A true result only means that an
            // attempt ended, because the worker sets the event on failure as well. The event is
            // reset only when a new attempt starts, so an earlier finished attempt also makes this
            // return true immediately.
            Trace.WriteLine($"Waiting for ModBus Connection Timeout in {timeout} ms");

            if (m_isConnected)
            {
                return true;
            }

            if (m_isDisposed)
            {
                return false;
            }

            // WaitOne returns false when the timeout expires before the attempt ends.
            return m_connect_procedure.WaitOne(timeout);
        }

        //------------------

        private static string LoadCCWFromMonitor(DRAVAVANModbusTransport transport)
        {
            // Reads the device ID with a single retry. Any exception is logged and turned into a
            // null result, which the connect loop treats the same as an empty answer.
            try
            {
                PCHID id = transport.GetDeviceIdDecoded(1);
                // Formats the CCW as four upper-case hex digits, e.g. 0x12A gives "012A".
                return id.CCW.ToString("X4");
            }
            catch (Exception e)
            {
                Trace.WriteLine("Couldn't probe monitor: " + e.Message);
            }

            return null;
        }

        //------------------

        private static DRAVAVANModbusCCW LoadCCWFromFile(string ccw, out string monitor_type)
        {
            // Finds the register definition file for a CCW in the CCWs folder next to the
            // assembly. It fills monitor_type from the file name and throws when no file matches
            // or the file cannot be parsed.
            DRAVAVANModbusCCW ccw_xml = null;

            // Directory.GetFiles throws if this folder does not exist. The exception reaches the
            // caller, which logs it like any other load failure.
            string foldername = Path.Combine(Path.GetDirectoryName(typeof(IxraFenMonitor).Assembly.Location), "CCWs");
            string selected_filename = null;

            // Makes the CCW exactly four characters long: "12" becomes "0012" and "12345" becomes
            // "1234".
            ccw = ccw.PadLeft(4, '0').Substring(0, 4);

            // This default is what the caller's out variable holds if the lookup throws before a
            // file is chosen.
            monitor_type = "DRAVAVAN0000";

            // The file pattern keeps only the first three digits of the CCW and a literal "x", so
            // CCW "1234" matches "RegDef_DRAVAVAN????c123x.xml" and every CCW from 1230 to 123F
            // shares one definition file.
            string[] filenames = Directory.GetFiles(foldername, "RegDef_DRAVAVAN????c" + ccw.PadLeft(4, '0').Substring(0, 3) + "x.xml", SearchOption.TopDirectoryOnly);

            // Fails when nothing matches. The length check also rejects a first entry shorter than
            // 11 characters.
            if (filenames == null || filenames.Length == 0 || string.IsNullOrEmpty(filenames[0]) || filenames[0].Length < 11)
            {
                Trace.TraceError("CCW file: " + ccw + ", for monitor, not found");
                throw new Exception("Couldn't find ccw: " + ccw);
            }

            // The monitor type is the four characters after the fifteen-character "RegDef_DRAVAVAN"
            // prefix of the matched file name, e.g. "RegDef_DRAVAVAN1026c123x.xml" gives "DRAVAVAN" +
            // "1026"; only the first file returned is used when several match.
            monitor_type = "DRAVAVAN" + Path.GetFileName(filenames[0]).Substring(15, 4);
            selected_filename = filenames[0];

            try
            {
                // The raw parse error is wrapped, so callers see "Couldn't parse ccw" with the
                // parser's exception as InnerException.
                ccw_xml = new DRAVAVANModbusCCW(selected_filename, null);
            }
            catch (Exception e)
            {
                throw new Exception("Couldn't parse ccw", e);
            }

            return ccw_xml;
        }

        //-------------------------

        private Variant[] SetDeviceModeMethod(Variant[] args)
        {
            // Handler for the SetDeviceUpdateMode method. It takes one Boolean argument, switches
            // the device into or out of update mode, and waits until the device reports the
            // requested mode.
            if (args == null || args.Length < 1)
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }

            // Requires an established Modbus connection, because every later step talks to the
            // device.
            if (m_modbus_transport == null || m_modbus_transport.IsConnected == false)
            {
                throw new OpcException("Not connected", StatusCodes.BadNotConnected);
            }

            bool flash_mode;

            try
            {
                // A value that cannot be converted to Boolean is reported as a missing argument,
                // not as an invalid one.
                flash_mode = args[0].ToBoolean(null);
            }
            catch
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }

            // Uses at least three retries, e.g. a configured value of 1 becomes 3 and a value of 5
            // stays 5. The same floor applies to the ChangeUpdateMode call below.
            int retries = Math.Max(m_ConfigurationReference.Retries,3);
            bool burstMode = false;

            PCHID monitor_id = new PCHID();

            try
            {
                monitor_id = m_modbus_transport.GetDeviceIdDecoded(retries);
                // Devices that report an UpdateVersion below 2 are switched in burst mode, e.g.
                // version 1 gives burstMode true and version 2 gives false.
                burstMode = monitor_id.UpdateVersion < 2;
            }
            catch (Exception)
            {
                throw new OpcException("Couldn't fetch monitor info", StatusCodes.BadCommunicationError);
            }

            // Passes the requested mode, the burst flag and the device type read just above.
            if (!m_modbus_transport.ChangeUpdateMode(flash_mode, burstMode, monitor_id.dravavanType, Math.Max(m_ConfigurationReference.Retries, 3)))
            {
                throw new OpcException("Couldn't change update mode", StatusCodes.BadInternalError);
            }

            // TickCount is taken in milliseconds. Subtracting an earlier reading gives the elapsed
            // time even when the counter wraps, because int arithmetic is unchecked by default.
            int ms = System.Environment.TickCount;

            // Polls the device ID until IsInUpdate matches flash_mode. It throws BadDeviceFailure
            // once more than 3000 ms have passed, and there is no pause between reads.
            do
            {
                monitor_id = m_modbus_transport.GetDeviceIdDecoded(retries);
                if (monitor_id.IsInUpdate != flash_mode)
                {
                    if (System.Environment.TickCount - ms > 3000)
                    {
                        throw new OpcException("Monitor could not change into target mode", StatusCodes.BadDeviceFailure);
                    }
                }
                else
                {
                    break;
                }
            } while (true);

            // The method node is registered with no output arguments, so nothing is returned.
            return null;
        }

        //-------------------------

        private void InitializeTypeSpecifiqueNodes(string ccw, DRAVAVANModbusCCW ccw_xml, string monitor_type)
        {
            // Runs under the store lock, so node creation and deletion do not interleave with
            // reads, writes or another load.
            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                try
                {
                    // The new values are stored before the comparison below, so they stay in place
                    // even when the existing nodes are kept.
                    m_CCW = ccw;
                    m_modbus_ccw = ccw_xml;
                    m_monitorType = monitor_type;

                    // When the CCW and the monitor type both match what the current node set was
                    // built for, the existing nodes are kept as they are.
                    if ((m_monitor_specifique_nodes != null) && (m_monitor_specifique_nodes.CreatedAtCCW == m_CCW) && (m_monitor_specifique_nodes.CreatedAtType == m_monitorType))
                    {
                        return;
                    }

                    // The node set of a different type or CCW is removed from the address space
                    // before the replacement is built.
                    if (m_monitor_specifique_nodes != null)
                    {
                        m_monitor_specifique_nodes.DeleteNodeStructurer(this);
                        m_monitor_specifique_nodes = null;
                    }

                    // Chooses the node set class by monitor type. Any type starting with
                    // DRAVAVAN121, DRAVAVAN122 or DRAVAVAN123 (e.g. "DRAVAVAN1218" or
                    // "DRAVAVAN1230") shares one class, and an unmatched type gets the generic
                    // set.
                    if (m_monitorType == "DRAVAVAN1026")
                    {
                        m_monitor_specifique_nodes = new DRAVAVAN1026Specifiques(this);
                        m_monitor_specifique_nodes.CreateNodeStructure(this, m_rootId);
                    }
                    else if (m_monitorType.StartsWith("DRAVAVAN121") || m_monitorType.StartsWith("DRAVAVAN122") || m_monitorType.StartsWith("DRAVAVAN123"))
                    {
                        m_monitor_specifique_nodes = new DRAVAVAN1218Specifiques(this);
                        m_monitor_specifique_nodes.CreateNodeStructure(this, m_rootId);
                    }
                    else if (m_monitorType == "DRAVAVAN1028")
                    {
                        m_monitor_specifique_nodes = new DRAVAVAN1028Specifiques(this);
                        m_monitor_specifique_nodes.CreateNodeStructure(this, m_rootId);
                    }
                    else if (m_monitorType == "DRAVAVAN1046")
                    {
                        m_monitor_specifique_nodes = new DRAVAVAN1046Specifiques(this);
                        m_monitor_specifique_nodes.CreateNodeStructure(this, m_rootId);
                    }
                    else if (m_monitorType == "DRAVAVAN1008")
                    {
                        m_monitor_specifique_nodes = new DRAVAVAN1008Specifiques(this);
                        m_monitor_specifique_nodes.CreateNodeStructure(this, m_rootId);
                    }
                    else
                    {
                        m_monitor_specifique_nodes = new DRAVAVANGenericSpecifiques(this);
                        m_monitor_specifique_nodes.CreateNodeStructure(this, m_rootId);
                    }

                    // Posts a model change on the root, so subscribed clients can browse the new
                    // nodes.
                    MasterDataStore.Events.PostModelChangeEvent("CCW Loaded", m_rootId, new NodeId(ObjectTypeIds.BaseObjectType), ModelChangeStructureVerbMask.ReferenceAdded);
                }
                catch (Exception)
                {
                    // Clears the loaded state so the next connect sees m_modbus_ccw as null and
                    // loads a definition again. The exception is rethrown to DoForceCCW or the
                    // connect worker, which log it.
                    m_modbus_ccw = null;
                    m_monitorType = "DRAVAVAN0000";
                    m_CCW = "";
                    throw;
                }
            }
        }


        //--------------------------------------------

        public override void Initialize()
        {
            // Runs base initialization first, under the same lock, before the offline nodes are
            // added to the store.
            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                base.Initialize();

                // allways initilalize offline nodes
                InitializeOfflineNodes();
            }
        }

        /// <summary>
        /// Each new session asks for a connect. BeginConnectPhysical ignores the request while the
        /// store is connected, already connecting or disposed.
        /// </summary>
        public override bool CreateClientSession(NodeId sessionId)
        {
            bool ret = base.CreateClientSession(sessionId);

            BeginConnectPhysical();

            return ret;
        }

        /// <summary>
        /// The device link lives only while sessions exist. After the base removes this session, an
        /// empty ActiveSessions collection triggers a disconnect.
        /// </summary>
        public override bool CloseClientSession(NodeId sessionId)
        {
            bool ret = base.CloseClientSession(sessionId);

            if (m_masterstore.ActiveSessions.Count == 0)
            {
                DisconnectPhysicalConnection();
            }

            return ret;
        }

        /// <summary>
        /// When the configuration forces a valid CCW and no definition is loaded yet, it loads that
        /// definition now, so type-specific nodes exist before the device answers. The worker then
        /// skips probing the device for its CCW.
        /// </summary>
        private void DoForceCCW()
        {
            if (m_ConfigurationReference.isForceCCWValid() && m_modbus_ccw == null)
            {
                try
                {
                    string monitor_type;
                    DRAVAVANModbusCCW ccw_xml = LoadCCWFromFile(m_ConfigurationReference.ForceCCW, out monitor_type);

                    InitializeTypeSpecifiqueNodes(m_ConfigurationReference.ForceCCW, ccw_xml, monitor_type);
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("Couldn't load forced ccw " + m_ConfigurationReference.ForceCCW.ToString() + ": " + e.Message);
                    // Clearing ForceCCW in the configuration makes later attempts skip the forced
                    // value and probe the device instead.
                    m_ConfigurationReference.ForceCCW = "";
                }
            }
        }

        /// <summary>
        /// Starts one connect attempt on the thread pool and returns without waiting for it. The
        /// checks and all state changes happen under the store lock.
        /// </summary>
        public void BeginConnectPhysical()
        {
            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                try
                {

                    // Prevents a second worker while one is running, and prevents any new worker
                    // after Dispose.
                    if (m_isConnected || m_isDisposed || m_connect_procedure_is_running)
                    {
                        return;
                    }

                    // A raw transport left over from an earlier link is disposed, because the
                    // worker creates its own.
                    if (m_transport != null)
                    {
                        m_transport.Dispose();
                        m_transport = null;
                    }

                    // The flag is set and both events are reset before the worker is queued.
                    // Waiters then block on this attempt, and a cancel left over from an earlier
                    // disconnect cannot stop it.
                    m_connect_procedure_is_running = true;

                    m_connect_wait.Reset();
                    m_connect_procedure.Reset();

                    // A forced CCW is loaded here, on the caller's thread and under the lock,
                    // before the worker starts.
                    DoForceCCW();

                    ThreadPool.QueueUserWorkItem(connectPhysicalThread);
                }
                catch (Exception e)
                {
                    // On failure the flag is cleared and the event is set, so WaitForConnection
                    // and DisconnectPhysicalConnection do not wait for a worker that was never
                    // queued.
                    m_connect_procedure_is_running = false;
                    m_connect_procedure.Set();

                    Trace.TraceError("Error in BeginConnectPhysical: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Worker for BeginConnectPhysical. It builds a transport and protocol from the
        /// configuration, retries connecting until the device answers or a cancel or Dispose
        /// arrives, loads the definition when needed, and only then publishes the new transports
        /// under the lock. Its finally block always ends the attempt.
        /// </summary>
        private void connectPhysicalThread(object state)
        {
            // Makes the connect failure warning appear only on the first failed try of this
            // attempt.
            bool noMBResponse = false;

            try
            {
                Trace.WriteLine("Connecting physical 10xx");

                #region Create transport & protocol from settings

                ModBusProtocol new_modbus_protocol = null;

                DRAVAVANModbusTransport new_modbus_transport = null;
                IOpcTransport new_transport = null;

                try
                {
                    // Builds a TCP protocol for Modbus_TCP and the serial-style protocol for every
                    // other setting. Both use the configured unit address (cast to byte) and
                    // response timeout.
                    new_transport = TransportFactory.CreateSharedTransport(m_ConfigurationReference);

                    if (m_ConfigurationReference.getProtocol() == CommunicationProtocols.Modbus_TCP)
                    {
                        new_modbus_protocol = new ModBusTcpProtocol(new_transport, (byte)m_ConfigurationReference.MonitorAddress, m_ConfigurationReference.ResponseTimeoutInMilliseconds, false);
                    }
                    else
                    {
                        new_modbus_protocol = new ModBusProtocol(new_transport, (byte)m_ConfigurationReference.MonitorAddress, m_ConfigurationReference.ResponseTimeoutInMilliseconds, false);
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("Couldn't initialize protocol: " + e.Message);
                    // Returning here still runs the finally block, so the attempt ends without a
                    // connection and without a retry.
                    return;
                }

                new_modbus_transport = new DRAVAVANModbusTransport(new_modbus_protocol, true);

                #endregion

                #region Loop untill the modbus is connected

                string ccw_from_monitor = null;

                // Each pass tries to connect. On failure it waits two seconds on the cancel event
                // and tries again, with no limit on the number of passes.
                while (!new_modbus_transport.IsConnected)
                {
                    // Checked on every pass, so that Dispose stops the loop and the transport
                    // created here is released.
                    if (m_isDisposed)
                    {
                        new_transport.Dispose();
                        return;
                    }

                    try
                    {
                        new_modbus_transport.Connect();

                        Thread.Sleep(10);
                    }
                    catch (Exception e)
                    {
                        if (!noMBResponse)
                        {
                            Trace.TraceWarning("Couldn't connect to transport - retrying, Error: " + e.Message);
                        }
                        noMBResponse = true;

                        new_modbus_transport.Disconnect();
                        // WaitOne returns true only when DisconnectPhysicalConnection signals a
                        // cancel. The attempt then ends instead of retrying after the two-second
                        // pause.
                        if (m_connect_wait.WaitOne(2000))
                        {
                            new_transport.Dispose();
                            return;
                        }

                        continue;
                    }

                    // The device is asked for its CCW only when no definition has been loaded,
                    // whether forced or from an earlier connect.
                    if (m_modbus_ccw == null)
                    {
                        ccw_from_monitor = LoadCCWFromMonitor(new_modbus_transport);
                        // A null or empty answer, or "0000", counts as no CCW. Disconnecting makes
                        // the loop connect and probe again after two seconds, e.g. a device
                        // answering "0000" is retried until it reports something else.
                        if (string.IsNullOrEmpty(ccw_from_monitor) || ccw_from_monitor == "0000")
                        {
                            Trace.WriteLine("No ccw from monitor");
                            new_modbus_transport.Disconnect();
                            if (m_connect_wait.WaitOne(2000))
                            {
                                new_transport.Dispose();
                                return;
                            }
                        }
                    }
                }

                #endregion

                // Dispose may have run while the loop was finishing, so this is checked again
                // before any definition is loaded.
                if (m_isDisposed)
                {
                    new_transport.Dispose();
                    return;
                }

                #region Read Hardware Version, if m_modbus_ccw is null

                // ccw_from_monitor holds the value the loop probed. The loop only exits with a
                // connected transport after a usable CCW was read, or when a definition was
                // already present.
                if (m_modbus_ccw == null)
                {
                    try
                    {
                        string monitor_type;
                        DRAVAVANModbusCCW ccw_xml = LoadCCWFromFile(ccw_from_monitor, out monitor_type);

                        InitializeTypeSpecifiqueNodes(ccw_from_monitor, ccw_xml, monitor_type);

                    }
                    catch (Exception e)
                    {
                        // A missing or unparseable definition ends this attempt without a retry.
                        // The next BeginConnectPhysical call starts over.
                        Trace.TraceWarning("Couldn't load monitor ccw: " + e.Message);
                        new_modbus_transport.Disconnect();
                        new_transport.Dispose();
                        return;
                    }
                }

                #endregion

                #region Initialize & Start new modbus transport
                using (TimedLock lck = TimedLock.Lock(m_lockObject))
                {
                    // Checked again under the lock because Dispose or a disconnect may have run
                    // while the definition was loading.
                    if (m_isDisposed || m_modbus_ccw == null || m_connect_wait.WaitOne(0))
                    {
                        new_modbus_transport.Disconnect();
                        new_transport.Dispose();
                        return;
                    }

                    // The new transports become visible to reads, writes and methods only here,
                    // inside the lock.
                    m_transport = new_transport;
                    m_modbus_transport = new_modbus_transport;

                    // The byte order used for register values comes from the loaded definition, so
                    // it is set before m_isConnected is raised.
                    m_modbus_transport.TrueBigEndian = m_modbus_ccw.CCWInfo.TrueBigEndian;

                    m_isConnected = true;

                    Trace.WriteLine("10xx physical connection created");
                }

                #endregion
            }
            catch (Exception e)
            {
                // Any unexpected error leaves the store disconnected. The finally block still ends
                // the attempt.
                m_isConnected = false;
                Trace.TraceError("Error in ConnectPhysicalThread: " + e.Message);
            }
            finally
            {
                // Ends the attempt in every case, so BeginConnectPhysical can start a new one and
                // waiters are released.
                m_connect_procedure_is_running = false;
                m_connect_procedure.Set();
            }
        }


        /// <summary>
        /// Tears down the device link under the store lock. It signals any running connect attempt
        /// to stop, releases both transport layers, forgets the loaded definition and marks the
        /// store disconnected even when a step fails.
        /// </summary>
        public void DisconnectPhysicalConnection()
        {
            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                try
                {
                    // Signalling the cancel first makes the worker's two-second waits return at
                    // once and stops it from publishing its transports.
                    m_connect_wait.Set();
                }
                catch
                {
                }

                try
                {
                    Trace.WriteLine("Disconnecting 10xx connection");

                    if (m_modbus_transport != null)
                    {
                        m_modbus_transport.Disconnect();
                        m_modbus_transport = null;
                    }

                    if (m_transport != null)
                    {
                        m_transport.Dispose();
                        m_transport = null;
                    }

                    // With the definition cleared, the next connect probes the device for its CCW
                    // or reapplies a forced one. The type-specific nodes stay, and
                    // InitializeTypeSpecifiqueNodes keeps them when the CCW and type come back
                    // unchanged.
                    m_modbus_ccw = null;

                    try
                    {
                        // Waits at most one second for a running worker to finish and only logs a
                        // warning when it does not.
                        if (m_connect_procedure_is_running)
                        {
                            if (!m_connect_procedure.WaitOne(1000))
                            {
                                Trace.TraceWarning("Connect procedure didn't finish in time");
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("Error in DisconnectPhysicalConnection: " + e.Message);
                }
                finally
                {
                    // Runs in every case, so a failed teardown still reports the store as
                    // disconnected.
                    m_isConnected = false;
                }
            }
        }

        //----------------------------------

        private void InitializeOfflineNodes()
        {
            // Builds everything that exists without a device: the "Monitor" root under the Objects
            // folder, the configuration and info nodes, firmware flashing nodes, and the method
            // nodes. It stores the root in m_rootId, which the other builders attach their nodes
            // to.
            Trace.WriteLine("Initializing 10xx offline nodes");
            // create the root node.
            m_rootId = NodeStructureCreator.CreateObjectNode(this, new NodeId(ObjectIds.ObjectsFolder), "Monitor", ObjectTypeIds.BaseObjectType);

            m_CommunicationConfigurationNodes.CreateNodeStructure(this, m_rootId);

            // Create node for monitor info
            m_monitorInfoNodes.CreateNodeStructure(this, m_rootId);

            // create a method.
            NodeStructureCreator.CreateMethodNode(this,
                m_rootId,
                "SetDeviceUpdateMode",
                new Argument[]
                {
                        new Argument("flash_mode",  DataTypeIds.Boolean)
                },
                null,
                new MethodNodeExecuteable(SetDeviceModeMethod)
            );

            // The flash program gets the configured retry count and attaches its own nodes under
            // the root.
            m_flashProgram = new FirmwareFlashProgram(this, m_ConfigurationReference.Retries);
            m_flashProgram.CreateNodeStructure(this, m_rootId);

            // This one argument description is shared: it is the input of ImportMSE and
            // CompareWithMSE and the output of ExportMSE.
            Argument msecontent_argument = new Argument() { Name = "msecontent", ValueRank = ValueRanks.Scalar, DataType = new NodeId(DataTypeIds.String) };

            // create a method.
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


            // create a method.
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

            // create a method.
            NodeStructureCreator.CreateMethodNode(
                this,
                m_rootId,
                "CompareWithMSE",
                new Argument[]
                {
                    msecontent_argument
                },
                new Argument[]
                {
                    new Argument("DifferingFieldNames", DataTypeIds.String, true),
                    new Argument("DifferingFieldStatus", DataTypeIds.String, true)
                },
                new MethodNodeExecuteable(CompareWithMSEMethod)
            );

            // create a method.
            NodeStructureCreator.CreateMethodNode(
                this,
                m_rootId,
                "LoginFactory",
                new Argument[]
                {
                    new Argument("Login", DataTypeIds.Boolean),
                    new Argument("Password", DataTypeIds.String)
                },
                null,
                new MethodNodeExecuteable(LoginFactoryMethod)
            );

            // Tells clients that the offline structure under the Objects folder has changed.
            this.MasterDataStore.Events.PostModelChangeEvent("Offline Structure Loaded", new NodeId(ObjectIds.ObjectsFolder), new NodeId(ObjectTypeIds.BaseObjectType), ModelChangeStructureVerbMask.ReferenceAdded);
        }

        //------------

        private VariableTypeIds GetOpcPropertyType(ModBusRegister reg)
        {
            // Chooses the OPC variable type for a register. A register with sub-registers stays
            // BaseDataVariableType and a leaf becomes PropertyType. An EnumId known to the loaded
            // definition overrides both, e.g. a leaf with a listed EnumId becomes
            // MultiStateValueDiscreteType. A definition must be loaded when this is called.
            VariableTypeIds prop_type = VariableTypeIds.BaseDataVariableType;

            if (reg.SubRegisters == null)
                prop_type = VariableTypeIds.PropertyType;

            if (!string.IsNullOrEmpty(reg.EnumId) && m_modbus_ccw.Enums.ContainsKey(reg.EnumId))
            {
                prop_type = VariableTypeIds.MultiStateValueDiscreteType;
            }

            return prop_type;
        }

        /// <summary>
        /// Copies the register's enum entries, in dictionary order, into an EnumValueInfo array and
        /// attaches it as an "EnumValues" property under the register node. It returns that
        /// property's node ID.
        /// </summary>
        private NodeId CreateEnum(NodeId parent, ModBusRegister reg)
        {
            EnumValueInfo[] enums = new EnumValueInfo[m_modbus_ccw.Enums[reg.EnumId].Count];

            int pos = 0;
            foreach (var v in m_modbus_ccw.Enums[reg.EnumId])
            {
                enums[pos++] = new EnumValueInfo(v.Key, v.Value);
            }

            return NodeStructureCreator.CreateVariableNode(this, parent, "EnumValues", DataTypeIds.EnumValueType, enums, true, VariableTypeIds.PropertyType);
        }

        /// <summary>
        /// Builds variable nodes for the given registers under the root, grouped into section
        /// folders and, where needed, page folders. It records each node in m_modbusMap and returns
        /// every node it created, in creation order, including folders and EnumValues properties.
        /// </summary>
        public IEnumerable<NodeId> CreateCCWNodes(IEnumerable<ModBusRegister> registers)
        {
            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                LinkedList<NodeId> new_nodes = new LinkedList<NodeId>();

                // Maps a section name to its page keys, and each page key to its top-level
                // registers.
                Dictionary<string, Dictionary<string, List<ModBusRegister>>> smap = new Dictionary<string, Dictionary<string, List<ModBusRegister>>>();

                foreach (ModBusRegister reg in registers)
                {
                    Dictionary<string, List<ModBusRegister>> sectionMap;
                    if (!smap.TryGetValue(reg.Section, out sectionMap))
                    {
                        sectionMap = new Dictionary<string, List<ModBusRegister>>();
                        smap.Add(reg.Section, sectionMap);
                    }

                    List<ModBusRegister> pageList;
                    // Page keys are "Page" plus the page number, e.g. page 3 gives "Page3".
                    // OverrideAttribute later parses this name back.
                    if (!sectionMap.TryGetValue("Page" + reg.PageNumber, out pageList))
                    {
                        pageList = new List<ModBusRegister>();
                        sectionMap.Add("Page" + reg.PageNumber, pageList);
                    }
                    // The page entry is created before this check, so a page counts toward the
                    // section's page total even when it holds only child registers. Children are
                    // not listed here; they are built below when their parent is visited.
                    if (reg.Parent == null)
                        pageList.Add(reg);
                }

                foreach (var section in smap)
                {
                    NodeId sectionId = NodeStructureCreator.CreateObjectNode(this, m_rootId, section.Key, ObjectTypeIds.FolderType);
                    new_nodes.AddLast(sectionId);

                    foreach (var page in section.Value)
                    {
                        NodeId pageId;
                        // A page folder is created only when the section has more than one page.
                        // For example, Page0 and Page1 give two folders, while a section with only
                        // Page0 puts its registers directly in the section folder.
                        if (section.Value.Count > 1)
                        {
                            pageId = NodeStructureCreator.CreateObjectNode(this, sectionId, page.Key, ObjectTypeIds.FolderType);
                            new_nodes.AddLast(pageId);
                        }
                        else
                        {
                            pageId = sectionId;
                        }

                        foreach (ModBusRegister reg in page.Value)
                        {
                            // Each register gets a fresh numeric ID in this store's namespace,
                            // stored in its Tag.
                            reg.Tag = new NodeId(GetNewNummericId(), base.Namespace);

                            VariableTypeIds prop_type = GetOpcPropertyType(reg);

                            // The node is read-only when the register is ReadOnly or WriteLocked,
                            // and its array size comes from the register.
                            NodeId regId = NodeStructureCreator.CreateVariableNode(this, pageId, reg.Name,
                                                    reg.GetOpcType(),
                                                    null,
                                                    reg.ReadOnly || reg.WriteLocked,
                                                    prop_type,
                                                    reg.GetArraySize()
                                                );
                            new_nodes.AddLast(regId);

                            m_modbusMap.Add(regId, reg);

                            if (prop_type == VariableTypeIds.MultiStateValueDiscreteType)
                            {
                                new_nodes.AddLast(CreateEnum(regId, reg));
                            }

                            // Sub-registers become child variables of their parent register's
                            // node. They get the same typing and enum handling but are not nested
                            // any deeper.
                            if (reg.SubRegisters != null)
                            {
                                foreach (ModBusRegister sub in reg.SubRegisters)
                                {
                                    sub.Tag = new NodeId(GetNewNummericId(), base.Namespace);

                                    prop_type = GetOpcPropertyType(sub);

                                    NodeId subId = NodeStructureCreator.CreateVariableNode(this, regId, sub.Name,
                                                            sub.GetOpcType(),
                                                            null,
                                                            sub.ReadOnly || sub.WriteLocked,
                                                            prop_type,
                                                            sub.GetArraySize()
                                                        );
                                    new_nodes.AddLast(subId);


                                    m_modbusMap.Add(subId, sub);

                                    if (prop_type == VariableTypeIds.MultiStateValueDiscreteType)
                                    {
                                        new_nodes.AddLast(CreateEnum(subId, sub));
                                    }
                                }
                            }
                        }
                    }
                }

                // The list is built and returned while the lock is held, so all the map entries
                // are in place before the caller sees the list.
                return new_nodes;
            }
        }

        //-------------------

        public override void OverrideAttribute(INode node, AttributeIds att)
        {
            // Recomputes AccessLevel for nodes named TransducerUnit or TransducerSensitivity from
            // the page they sit in. The type-specific node set decides whether that page is
            // writeable, and UserAccessLevel is then copied from AccessLevel.
            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {

                if (node == null || node.BrowseName == null || node.BrowseName.Name == null)
                    return;

                try
                {
                    #region 1026 & 1046 - Transducer unit nodes

                    if (att == AttributeIds.AccessLevel || att == AttributeIds.UserAccessLevel)
                    {
                        if (node.BrowseName.Name == "TransducerUnit")
                        {
                            INode parent = m_masterstore.RetrieveParentNode(node.NodeId);

                            if (parent == null)
                                return;

                            int pageNumber = 0;

                            // Only nodes whose parent is a "PageN" folder are adjusted. In a
                            // single-page section the parent is the section folder, so the node is
                            // left as it is.
                            if (!parent.BrowseName.Name.StartsWith("Page"))
                                return;

                            // "Page3" gives page 3. A non-numeric suffix makes int.Parse throw,
                            // which the catch below logs.
                            pageNumber = int.Parse(parent.BrowseName.Name.Substring(4));


                            // Only the 1026 and 1046 node sets decide writeability. For any other
                            // set AccessLevel is unchanged, but UserAccessLevel is still
                            // overwritten with it.
                            if (m_monitor_specifique_nodes is DRAVAVAN1026Specifiques)
                            {
                                ((VariableNode)node).AccessLevel = ((DRAVAVAN1026Specifiques)m_monitor_specifique_nodes).GetTransducerIsWriteable(pageNumber) ? (byte)AccessLevels.CurrentReadOrWrite : (byte)AccessLevels.CurrentRead;
                            }
                            else if (m_monitor_specifique_nodes is DRAVAVAN1046Specifiques)
                            {
                                ((VariableNode)node).AccessLevel = ((DRAVAVAN1046Specifiques)m_monitor_specifique_nodes).GetTransducerIsWriteable(pageNumber) ? (byte)AccessLevels.CurrentReadOrWrite : (byte)AccessLevels.CurrentRead;
                            }


                            ((VariableNode)node).UserAccessLevel = ((VariableNode)node).AccessLevel;
                        }
                    }

                    #endregion

                    #region 1026 - Transducer Sensitivity

                    // The same page-based rule as above, applied to TransducerSensitivity nodes.
                    if (att == AttributeIds.AccessLevel || att == AttributeIds.UserAccessLevel)
                    {
                        if (node.BrowseName.Name == "TransducerSensitivity")
                        {
                            INode parent = m_masterstore.RetrieveParentNode(node.NodeId);

                            if (parent == null)
                                return;

                            int pageNumber = 0;

                            if (!parent.BrowseName.Name.StartsWith("Page"))
                                return;

                            pageNumber = int.Parse(parent.BrowseName.Name.Substring(4));

                            if (m_monitor_specifique_nodes is DRAVAVAN1026Specifiques)
                            {
                                ((VariableNode)node).AccessLevel = ((DRAVAVAN1026Specifiques)m_monitor_specifique_nodes).GetTransducerIsWriteable(pageNumber) ? (byte)AccessLevels.CurrentReadOrWrite : (byte)AccessLevels.CurrentRead;
                            }
                            else if (m_monitor_specifique_nodes is DRAVAVAN1046Specifiques)
                            {
                                ((VariableNode)node).AccessLevel = ((DRAVAVAN1046Specifiques)m_monitor_specifique_nodes).GetTransducerIsWriteable(pageNumber) ? (byte)AccessLevels.CurrentReadOrWrite : (byte)AccessLevels.CurrentRead;
                            }

                            ((VariableNode)node).UserAccessLevel = ((VariableNode)node).AccessLevel;
                        }
                    }

                    #endregion

                }
                catch (Exception e)
                {
                    // Errors are only logged, so the attribute keeps its value from before the
                    // failure.
                    Trace.TraceError("Error in 1026 override attribute, " + node.BrowseName.Name + ": " + e.Message);
                }
            }
        }

        /// <summary>
        /// Takes a raw register-read request and returns the IDs of the mapped nodes whose start
        /// address lies in the requested range.
        /// </summary>
        public NodeId[] GetNodeIds(byte[] command)
        {
            // A Modbus TCP request has the 6 bytes of transaction id, protocol id and length
            // before the unit address: skip them to the request's RTU form.
            if (m_ConfigurationReference.getProtocol() == CommunicationProtocols.Modbus_TCP && command != null && command.Length > 6)
            {
                byte[] rtu = new byte[command.Length - 6];
                Array.Copy(command, 6, rtu, 0, rtu.Length);
                command = rtu;
            }
            // After any TCP header is stripped, the request must have at least six bytes, with
            // function code 0x04 in byte 1.
            if (command == null || command.Length < 6 || command[1] != 0x04)
            {
                throw new OpcException("This is not a flash read command", StatusCodes.BadInvalidArgument);
            }

            // Both fields are big-endian. For example, 01 04 00 10 00 05 gives start 16 and count
            // 5.
            int start = (command[2] << 8) | command[3];          //  "Start address (hi)","Start address (lo)
            int count = (command[4] << 8) | command[5];          //  "Number of registers (hi)","Number of registers (lo)"

            // The end is exclusive: start 16 and count 5 give end 21, matching registers at
            // addresses 16 to 20.
            int end = start + count;

            List<NodeId> relevant_nodes = new List<NodeId>();

            foreach (var item in m_modbusMap)
            {
                // Only a register's start address is tested, so a multi-register value that starts
                // inside the range counts even if it ends past end.
                if (item.Value.Address >= start && item.Value.Address < end)
                {
                    relevant_nodes.Add(item.Key);
                }
            }

            return relevant_nodes.ToArray();
        }

        public void GetDecodeArgument(NodeId id, out int offset, out int length, out int array_size, out uint bitmask, out string datatype)
        {
            // Throws KeyNotFoundException for a node that is not in m_modbusMap.
            ModBusRegister reg = m_modbusMap[id];

            // Converts register units to bytes. For example, Address 10 with HalfAddress set gives
            // offset 21, and NumberOfRegisters 2 gives length 4.
            length = reg.NumberOfRegisters * 2;
            offset = reg.Address * 2 + (reg.HalfAddress ? 1 : 0);
            bitmask = reg.Bitmask;
            array_size = reg.GetArraySize();
            datatype = reg.Type;
        }

        /// <summary>
        /// Splits the requested values into register-backed ones, read from the device in one
        /// batch, and all others, read from the base store. It fills the status, timestamps and
        /// value on each DataValueEx in place.
        /// </summary>
        public override void ReadNodeValues(ICollection<DataValueEx> values, int maxageInMilliseconds)
        {
            if (values == null || values.Count == 0)
            {
                return;
            }

            #region calculate res

            // registers and mb_values are filled in the same order, so the loop below can pair
            // them by walking both together.
            List<ModBusRegister> registers = new List<ModBusRegister>();

            LinkedList<DataValueEx> mb_values = new LinkedList<DataValueEx>();
            LinkedList<DataValueEx> ram_values = new LinkedList<DataValueEx>();

            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                foreach (var value in values)
                {
                    if (m_modbusMap.ContainsKey(value.NodeId))
                    {
                        ModBusRegister reg = m_modbusMap[value.NodeId];
                        registers.Add(reg);
                        mb_values.AddLast(value);
                    }
                    else
                    {
                        ram_values.AddLast(value);
                    }
                }
            }

            // A read during a connect attempt (its Info nodes too) waits at most one response
            // timeout for it to finish instead of failing at once.
            if (this.m_connect_procedure_is_running)
            {
                WaitForConnection(m_ConfigurationReference.ResponseTimeoutInMilliseconds);
            }

            if (ram_values.Count > 0)
            {
                base.ReadNodeValues(ram_values, maxageInMilliseconds);
            }

            #endregion


            #region perform read operation

            if (registers.Count > 0)
            {
                // Tested after the optional wait, so a read that arrives just as a connect
                // finishes can still reach the device.
                if (m_isConnected)
                {
                    try
                    {
                        // One call reads every requested register. Each register's result is left
                        // in its LastRead.
                        this.m_modbus_transport.ReadRegisters(registers.ToArray(), this.MonitorConfiguration.Retries);

                        LinkedListNode<DataValueEx> value_pos = mb_values.First;
                        foreach (var reg in registers)
                        {
                            DataValueEx value = value_pos.Value;
                            // The source timestamp is the time stored with the register's last
                            // read, not the time this method ran.
                            value.SourceTimestamp = reg.LastRead.Date;
                            value.ServerTimestamp = DateTime.Now;
                            value.StatusCode = StatusCodes.Good;

                            if (reg.LastRead.Error == null)
                            {
                                // Only reads without an error replace the value. A failed register
                                // keeps its old value and gets BadCommunicationError.
                                value.Value = new Variant(ConvertModBusValueToOpc(reg.LastRead.Value));
                            }
                            else
                            {
                                value.StatusCode = StatusCodes.BadCommunicationError;
                            }
                            value_pos = value_pos.Next;
                        }
                    }
                    catch (Exception e)
                    {
                        // If the batch throws, every register-backed value is marked
                        // BadInternalError and none is updated.
                        Trace.TraceWarning("Error in ReadRegisters:" + e.Message);
                        foreach (DataValue value in mb_values)
                        {
                            value.StatusCode = StatusCodes.BadInternalError;
                        }
                    }
                }
                else
                {
                    // Disconnected reads report BadNotConnected, with the source time stamped now.
                    if (!m_isConnected)
                    {
                        foreach (DataValue value in mb_values)
                        {
                            value.SourceTimestamp = DateTime.UtcNow;
                            value.StatusCode = StatusCodes.BadNotConnected;
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// HexValue becomes its string form, without a prefix because of the setting in the
        /// constructor. Spectrum and orbit structures become ByteStrings of their marshalled bytes,
        /// and any other value passes through unchanged.
        /// </summary>
        private object ConvertModBusValueToOpc(object modbusValue)
        {
            if (modbusValue is HexValue)
            {
                return ((HexValue)modbusValue).ToString();
            }
            else if (modbusValue is SpectrumStruct)
            {
                return (ByteString)ConvertStructureToBytes((SpectrumStruct)modbusValue);
            }
            else if (modbusValue is OrbitStruct)
            {
                return (ByteString)ConvertStructureToBytes((OrbitStruct)modbusValue);
            }

            return modbusValue;
        }


        private byte[] ConvertStructureToBytes<TYPE>(TYPE obj)
        {
            // Marshal.SizeOf gives the unmanaged layout size of the type. The structure is copied
            // into unmanaged memory and then into the managed array, whose length is that size.
            int rawsize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(TYPE));
            byte[] rawdatas = new byte[rawsize];
            IntPtr handle = System.Runtime.InteropServices.Marshal.AllocHGlobal(rawsize);
            System.Runtime.InteropServices.Marshal.StructureToPtr(obj, handle, false);
            System.Runtime.InteropServices.Marshal.Copy(handle, rawdatas, 0, rawsize);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(handle);
            return rawdatas;
        }

        //------------------------------

        private Variant[] LoginFactoryMethod(Variant[] args)
        {
            // Handler for LoginFactory. It takes a Boolean login flag and a password string.
            // Logging in replaces any existing factory nodes and opens factory access. Logging out
            // closes access, ignoring errors, and removes the nodes.
            if (args == null || args.Length < 2)
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }

            bool login;
            string password;

            try
            {
                login = args[0].ToBoolean(null);
                password = args[1].ToString(null);
            }
            catch
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }

            if (login)
            {
                // An earlier factory node set is removed first, so at most one set hangs under the
                // root.
                if (m_factory != null)
                {
                    m_factory.DeleteNodeStructurer(this);
                    m_factory = null;
                }

                // The factory nodes are built with the current CCW and the given password before
                // access is opened.
                m_factory = new FactoryConfig(this, m_ConfigurationReference, m_CCW, password);
                m_factory.CreateNodeStructure(this, m_rootId);

                try
                {
                    m_factory.OpenFactoryMethod(true);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("LoginFactoryMethod exception: " + e.Message);

                    // If opening fails, the nodes just created are removed again and the exception
                    // reaches the caller.
                    m_factory.DeleteNodeStructurer(this);
                    m_factory = null;

                    throw;
                }

                this.MasterDataStore.Events.PostModelChangeEvent("Factory nodes Loaded", m_rootId, new NodeId(ObjectTypeIds.BaseObjectType), ModelChangeStructureVerbMask.ReferenceAdded);
            }
            else
            {
                if (m_factory != null)
                {
                    try
                    {
                        // Errors while closing factory access are ignored, so the nodes are
                        // removed regardless.
                        m_factory.OpenFactoryMethod(false);
                    }
                    catch (Exception)
                    {

                    }
                    m_factory.DeleteNodeStructurer(this);
                    m_factory = null;

                    this.MasterDataStore.Events.PostModelChangeEvent("Factory nodes unLoaded", m_rootId, new NodeId(ObjectTypeIds.BaseObjectType), ModelChangeStructureVerbMask.ReferenceAdded);
                }
            }

            return null;
        }

        /// <summary>
        /// Sends MSE content to the device through the transport's functions, using the loaded
        /// definition. The transport fills statuslist, and the authorized flag it returns only
        /// affects which line is logged. It needs an active connection, and without one the calling
        /// method reports BadInternalError.
        /// </summary>
        private void ImportMSE(string msecontent, ICollection<KeyValuePair<string, string>> statuslist)
        {
            bool authorized;
            m_modbus_transport.Functions.ImportMSE(m_modbus_ccw, msecontent,
                            MonitorConfiguration.Retries, null,
                            statuslist,
                            out authorized);

            if (!authorized)
            {
                Trace.TraceWarning("Unauthorized MSE loaded");
            }
            else
            {
                Trace.TraceInformation("Authorized MSE loaded");
            }
        }

        private Variant[] ImportMSEMethod(Variant[] args)
        {
            // Handler for ImportMSE. It expects exactly one string argument and returns two
            // parallel string arrays, one with the entries reported by the import and one with
            // their status, matching the FlashedSectors and FlashedSectorsStatus outputs.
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
                var file_list = new LinkedList<KeyValuePair<string, string>>();

                ImportMSE(msecontent, file_list);

                // Each key/value pair becomes one element at the same index in both arrays, in the
                // order the import reported them.
                string[] ret_fields = new string[file_list.Count];
                string[] ret_status = new string[file_list.Count];

                int pos = 0;
                foreach (var item in file_list)
                {
                    ret_fields[pos] = item.Key;
                    ret_status[pos++] = item.Value;
                }

                return new Variant[] { new Variant(ret_fields), new Variant(ret_status) };
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Error during ImportMSEMethod: " + e.Message);
                // Any failure, including a missing connection or definition, reaches the client as
                // BadInternalError, with the cause kept as the inner exception.
                throw new OpcException("Error during function", StatusCodes.BadInternalError, e);
            }
        }

        private Variant[] CompareWithMSEMethod(Variant[] args)
        {
            // Handler for CompareWithMSE. It expects one string of MSE content and returns the
            // differing fields and their values as two parallel string arrays.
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
                var fields = new List<string>();
                var status = new List<string>();

                ModbusFunctions.MseDifferenceHandler handler = (ModBusRegister register, object monitor_value, object mse_value) =>
                {
                    // Fields are named "Section.Name", e.g. section "Setup" and register "Gain"
                    // give "Setup.Gain". The status string holds the device value and the MSE
                    // value, each serialized and separated by a space.
                    fields.Add(register.Section + "." + register.Name);
                    status.Add(ModbusFunctions.SerializeToXmlValue(monitor_value) + " " + ModbusFunctions.SerializeToXmlValue(mse_value));
                };

                // The handler is called once for each difference, so the two lists stay the same
                // length.
                m_modbus_transport.Functions.CompareMSE(m_modbus_ccw, msecontent,
                            MonitorConfiguration.Retries, null,
                            handler);

                return new Variant[] { new Variant(fields.ToArray()), new Variant(status.ToArray()) };
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Error during CompareWithMSEMethod: " + e.Message);
                throw new OpcException("Error during function", StatusCodes.BadInternalError, e);
            }
        }

        private Variant[] ExportMSEMethod(Variant[] args)
        {
            // Handler for ExportMSE, which takes no input. It clears the last read and write of
            // every register, reads every non-factory section from the device, and exports the
            // loaded definition with those values as MSE content.
            try
            {
                string msecontent;

                foreach (ModBusRegister reg in m_modbus_ccw.Registers)
                {
                    // Clearing first means the export reflects only values read during this call.
                    reg.ClearLastReadWrite();
                }

                foreach (ModbusSection section in m_modbus_ccw.Sections.Values)
                {
                    // Factory sections are not read, so their registers stay cleared before the
                    // export.
                    if (!section.IsFactory)
                    {
                        m_modbus_transport.Functions.ReadRegisters(section.SubRegisters.ToArray(), MonitorConfiguration.Retries, null);
                    }
                }

                m_modbus_transport.Functions.ExportMSE(m_modbus_ccw, false, out msecontent);

                return new Variant[]{
                                    new Variant(msecontent)
                                };
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Error during ExportMSEMethod: " + e.Message);
                throw new OpcException("Error during function", StatusCodes.BadInternalError, e);
            }
        }

        //----------------------------------------------

        public override void WriteNodeValues(ICollection<DataValueEx> values)
        {
            // Converts each register-backed value into its register's WaitingWrite and sends all
            // of them to the device in one batch. Other nodes go to the base store. Results are
            // written back into each DataValueEx in place.
            if (values == null || values.Count == 0)
            {
                return;
            }

            #region calculate res
            List<ModBusRegister> registers = new List<ModBusRegister>();

            LinkedList<DataValueEx> mb_values = new LinkedList<DataValueEx>();
            LinkedList<DataValueEx> ram_values = new LinkedList<DataValueEx>();

            using (TimedLock lck = TimedLock.Lock(m_lockObject))
            {
                foreach (var value in values)
                {
                    if (m_modbusMap.ContainsKey(value.NodeId))
                    {
                        ModBusRegister reg = m_modbusMap[value.NodeId];

                        // The conversion happens under the lock and before the connection check,
                        // so a value that cannot be converted throws before anything is written.
                        reg.WaitingWrite = reg.ConvertOpcValuesToModBus(value.Value);

                        registers.Add(reg);
                        mb_values.AddLast(value);
                    }
                    else
                    {
                        ram_values.AddLast(value);
                    }
                }
            }

            if (ram_values.Count > 0)
            {
                base.WriteNodeValues(ram_values);
            }


            #endregion


            #region perform write operation

            // Register writes are sent only while connected. With no register writes nothing is
            // done, and when disconnected the branch below marks them BadNotConnected.
            if (registers.Count > 0 && m_isConnected)
            {
                try
                {
                    // Counts batches, not registers: a write of five registers adds one.
                    m_monitorInfoNodes.DeviceWrites++;
                    m_modbus_transport.WriteRegisters(registers.ToArray(), this.MonitorConfiguration.Retries, null);

                    LinkedListNode<DataValueEx> value_pos = mb_values.First;
                    foreach (var reg in registers)
                    {
                        DataValueEx value = value_pos.Value;
                        // Write results are stamped with the current UTC time.
                        value.SourceTimestamp = DateTime.UtcNow;
                        value.StatusCode = StatusCodes.Good;

                        if (reg.LastWrite.Error == null)
                        {
                            // On success the value is replaced with the register's LastWrite
                            // value, so the caller sees what the transport recorded for the write.
                            value.Value = new Variant(ConvertModBusValueToOpc(reg.LastWrite.Value));
                        }
                        else
                        {
                            value.StatusCode = StatusCodes.BadCommunicationError;
                            Trace.WriteLine("MB has reg error: " + reg.LastWrite.Error.Message);
                        }

                        value_pos = value_pos.Next;
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("Error in WriteRegisters:" + e.Message);
                    // If the batch throws, every register-backed value is marked BadInternalError.
                    foreach (DataValueEx value in mb_values)
                    {
                        value.StatusCode = StatusCodes.BadInternalError;
                    }
                }
            }
            else
            {
                if (!m_isConnected)
                {
                    foreach (DataValueEx value in mb_values)
                    {
                        value.SourceTimestamp = DateTime.UtcNow;
                        value.StatusCode = StatusCodes.BadNotConnected;
                    }
                }
            }

            #endregion
        }

        //---------------------

        public override void Dispose()
        {
            // Setting the flag first makes BeginConnectPhysical refuse new attempts and makes a
            // running worker stop, before the link is torn down.
            m_isDisposed = true;

            DisconnectPhysicalConnection();

            if (m_rootId != null)
            {
                try
                {
                    // Detaches the monitor root from the Objects folder. Any error here is
                    // ignored, so base disposal still runs.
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

/*
 * Starts the OPC UA server in-process against a Modbus TCP device simulator and checks the monitor
 * the server exposes. ServerWithMonitor writes a settings file with one monitor into the common
 * data folder, starts the server and opens a client session. Its Dispose tears these down in
 * reverse order and then restores or deletes that file. ModbusMonitorTests shares one such server
 * across its tests. They read and write registers, add and remove monitors at run time and point a
 * monitor at an endpoint that never replies. They also load the server with many concurrent
 * clients and rename the server through its settings.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DRAVAVAN.ServerSettings;
using Opc;
using Opc.Types;
using Xunit;

namespace Tests.Modbus
{
    /// <summary>
    /// The server's start with a Modbus TCP monitor (the stand-in) in its settings, and a client.
    /// The settings file of the common data folder is put back afterwards.
    /// </summary>
    public class ServerWithMonitor : IDisposable
    {
        /// <summary>
        /// The device simulator the server polls. It stays null when the constructor taking a
        /// MonitorConfiguration is used, which Dispose allows for.
        /// </summary>
        public ModbusMonitor.Monitor Device;
        public OpcTcpServer Server;
        public OpcTcpClient Client;
        public int Port;
        /// <summary>
        /// Earlier contents of the settings file, or null when there was none; Dispose uses it to
        /// choose between restoring and deleting the file.
        /// </summary>
        string m_savedSettings;

        /// <summary>
        /// Binds to port 0 so the operating system picks an unused loopback port, reads that port
        /// and releases it for the caller to bind.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Settings for a Modbus TCP monitor at address 1, with a 500 ms response timeout and one
        /// retry; url has the form host:port.
        /// </summary>
        public static MonitorConfiguration Config(string url)
        {
            return new MonitorConfiguration() { MonitorAddress = 1, ComProtocol = "Modbus_TCP", ComType = "TCP", TcpUrl = url, ResponseTimeoutInMilliseconds = 500, Retries = 1 };
        }

        public ServerWithMonitor() : this(FreePort())
        {
        }

        /// <summary>
        /// Loads the register definition file found next to the test assembly under CCWs and runs
        /// the simulator on it. The server is then pointed at the port the simulator reports
        /// through Device.Port.
        /// </summary>
        protected ServerWithMonitor(int port)
        {
            string dir = Path.GetDirectoryName(typeof(ServerWithMonitor).Assembly.Location);
            Device = new ModbusMonitor.Monitor(Path.Combine(dir, "CCWs", "RegDef_DRAVAVAN1026c068x.xml"), 0);
            Start(port, Config("127.0.0.1:" + Device.Port));
        }

        /// <summary>
        /// The server with the given monitor in its settings (its device already started).
        /// </summary>
        protected ServerWithMonitor(MonitorConfiguration monitor)
        {
            Start(FreePort(), monitor);
        }

        /// <summary>
        /// The old file is read before it is overwritten, and AppSettings.Clear runs between Save
        /// and the server start. Dispose uses the same Save-then-Clear pairing after putting the
        /// file back.
        /// </summary>
        void Start(int port, MonitorConfiguration monitor)
        {
            if (File.Exists(AppSettings.CommonAppDataFilePath))
                m_savedSettings = File.ReadAllText(AppSettings.CommonAppDataFilePath);
            AppSettings settings = new AppSettings() { ServerPort = port, ServerName = "Test server" };
            settings.AddMonitor(monitor);
            settings.Save(AppSettings.CommonAppDataFilePath);
            AppSettings.Clear();
            Port = port;

            Thread listen;
            // Starts the server with the settings just saved; the client below connects to their
            // ServerPort.
            Server = OpcServer.Program.Start(out listen);
            Client = new OpcTcpClient();
            // Uses no message security. Connect, CreateSession and ActivateSession must run in
            // this order before any read, write or call.
            Client.Connect(new Uri("opc.tcp://127.0.0.1:" + settings.ServerPort), MessageSecurityMode.None);
            Client.CreateSession();
            Client.ActivateSession();
        }

        /// <summary>
        /// Reads path until it answers (the monitor connects in the background), at most 10 s; a
        /// register answers once the monitor is connected.
        /// </summary>
        public object ReadWhenConnected(string path)
        {
            // Makes 101 tries in all with 100 ms between them, about 10 s. The exception from the
            // last failure propagates, and any exception other than OpcException propagates at
            // once.
            for (int i = 0; ; i++)
            {
                try
                {
                    return Client.ReadByPath(path);
                }
                catch (OpcException)
                {
                    if (i >= 100)
                        throw;
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            // Tears down in reverse order of creation: client session, server, device, then the
            // settings file.
            Client.Disconnect();
            Server.Dispose();
            if (Device != null)
                Device.Dispose();
            if (m_savedSettings != null)
                File.WriteAllText(AppSettings.CommonAppDataFilePath, m_savedSettings);
            else
                File.Delete(AppSettings.CommonAppDataFilePath);
            // Matches the Clear in Start, this time after the file has been restored or deleted.
            AppSettings.Clear();
        }
    }

    public class ModbusMonitorTests : IClassFixture<ServerWithMonitor>
    {
        ServerWithMonitor m_s;

        public ModbusMonitorTests(ServerWithMonitor s)
        {
            m_s = s;
        }

        [Fact]
        public void MonitorAppearsWithInfoAndReadsRegisterFromDevice()
        {
            // the stand-in holds address + 0.5 in a float register (InternalTemperature at 5)
            Assert.Equal(5.5f, m_s.ReadWhenConnected("/Objects/Monitor/MeasurementResults/InternalTemperature"));
            Assert.Equal("1026", m_s.Client.ReadByPath("/Objects/Monitor/Info/XmlType"));
            // A monitor backed by a reachable device reports a MonitorId that does not start with
            // Offline, unlike the simulation in the MSE tests.
            Assert.False(((string)m_s.Client.ReadByPath("/Objects/Monitor/Info/MonitorId")).StartsWith("Offline"));
        }

        [Fact]
        public void WrittenRegisterReachesDeviceAndReadsBack()
        {
            // Waits for the monitor to answer first, so the writes below meet a connected monitor.
            m_s.ReadWhenConnected("/Objects/Monitor/MeasurementResults/InternalTemperature");
            NodeId selfTest = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/SelfTestControl");
            Assert.Equal(StatusCodes.Good, m_s.Client.Write(selfTest, (ushort)1));
            // Reads register 0x100 straight from the simulator, which confirms the write reached
            // the device.
            Assert.Equal(1, m_s.Device[0x100]);
            Assert.Equal((ushort)1, m_s.Client.Read(selfTest));

            // a masked sub-register changes only its bits of the word: AuthMonth is the high byte of 0x103
            NodeId month = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Monitor/GeneralSetupAndStatus/AuthMMDD/AuthMonth");
            // Keeps the low byte so the check can show the month write left it alone: with a day
            // of 0x15, the word must become 0x0C15.
            int day = m_s.Device[0x103] & 0xFF;
            Assert.Equal(StatusCodes.Good, m_s.Client.Write(month, "0C"));
            Assert.Equal(0x0C00 | day, m_s.Device[0x103]);
            // Written as "0C", the month reads back as "C", without the leading zero.
            Assert.Equal("C", m_s.Client.Read(month));
            // Puts SelfTestControl back to 0, because the server is shared with the other tests of
            // this class.
            Assert.Equal(StatusCodes.Good, m_s.Client.Write(selfTest, (ushort)0));
        }

        [Fact]
        public void AddMonitorThenRemoveMonitor()
        {
            m_s.ReadWhenConnected("/Objects/Monitor/MeasurementResults/InternalTemperature");
            NodeId control = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Server/MonitorControl");
            NodeId add = m_s.Client.TranslateBrowsePathsToNodeIds("AddMonitor", control);
            Variant[] added = m_s.Client.Call(control, add, new Variant("TCP"), new Variant(0), new Variant(0), new Variant("Modbus_TCP"), new Variant(1), new Variant("127.0.0.1:" + m_s.Device.Port));
            // Output 0 is the new monitor's id; the test expects 2, the next id after the
            // fixture's own monitor.
            int id = (int)added[0].ConvertToObject();
            Assert.Equal(2, id);
            // The added monitor is persisted to the settings file, and RemoveMonitor takes it out
            // of the file again.
            Assert.Contains(AppSettings.Load().Monitors, m => m.ID == id);

            m_s.Client.Call(control, m_s.Client.TranslateBrowsePathsToNodeIds("RemoveMonitor", control), new Variant(id));
            Assert.DoesNotContain(AppSettings.Load().Monitors, m => m.ID == id);
            // The fixture's monitor is still served after the other one is removed.
            Assert.Equal("1026", m_s.Client.ReadByPath("/Objects/Monitor/Info/XmlType"));
        }

        [Fact]
        public void SilentDeviceGivesBadStatusNotHang()
        {
            // Started but never accepted from, this listener gives the monitor an endpoint that
            // takes connections yet never replies.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                NodeId control = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Server/MonitorControl");
                // the forced CCW gives the register nodes without asking the device
                Variant[] added = m_s.Client.Call(control, m_s.Client.TranslateBrowsePathsToNodeIds("AddMonitor", control), new Variant("TCP"), new Variant(0), new Variant(0), new Variant("Modbus_TCP"), new Variant(1),
                    new Variant("127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port), new Variant(300), new Variant(1), new Variant("0680"));
                // Output 1 is the new monitor's root node; its register nodes exist at once
                // because the CCW was passed explicitly.
                NodeId temperature = m_s.Client.TranslateBrowsePathsToNodeIds("MeasurementResults/InternalTemperature", (NodeId)added[1].ConvertToObject());
                // Starts at BadNotConnected and rereads up to 20 times while the driver is still
                // connecting. With a 300 ms timeout and one retry, the status must settle on
                // BadCommunicationError well within 10 s.
                StatusCodes status = StatusCodes.BadNotConnected;
                DateTime start = DateTime.Now;
                for (int i = 0; i < 20 && status == StatusCodes.BadNotConnected; i++)
                    status = m_s.Client.Read(new NodeId[] { temperature }, new AttributeIds[] { AttributeIds.Value })[0].Item2;
                Assert.Equal(StatusCodes.BadCommunicationError, status);
                Assert.True((DateTime.Now - start).TotalSeconds < 10);
                m_s.Client.Call(control, m_s.Client.TranslateBrowsePathsToNodeIds("RemoveMonitor", control), added[0]);
            }
            finally
            {
                silent.Stop();
            }
        }

        /// <summary>
        /// Many clients reading a register at once (as 019's load step does) all get the device's
        /// value: requests that wait for the device must not keep its answer from arriving.
        /// </summary>
        [Fact]
        public void ManyClientsReadingARegisterAtOnceAllGetItsValue()
        {
            // Ensures the monitor is connected, so that every concurrent read below reaches the
            // device.
            m_s.ReadWhenConnected("/Objects/Monitor/MeasurementResults/InternalTemperature");
            object[] values = new object[100];
            // Each client signals once its session is active; go then releases all of them
            // together so that their reads overlap.
            CountdownEvent ready = new CountdownEvent(values.Length);
            ManualResetEvent go = new ManualResetEvent(false);
            Thread[] clients = new Thread[values.Length];
            for (int i = 0; i < clients.Length; i++)
            {
                // A fresh copy of i for the lambda, so each thread fills its own slot.
                int n = i;
                clients[i] = new Thread(() =>
                {
                    OpcTcpClient client = new OpcTcpClient();
                    try
                    {
                        client.Connect(new Uri("opc.tcp://127.0.0.1:" + m_s.Port), MessageSecurityMode.None);
                        client.CreateSession();
                        client.ActivateSession();
                        ready.Signal();
                        go.WaitOne();
                        values[n] = client.ReadByPath("/Objects/Monitor/MeasurementResults/InternalTemperature");
                        client.CloseSession();
                    }
                    catch (Exception e)
                    {
                        // The exception's message is stored in place of a value, so it shows up in
                        // the assertion failure instead of being lost on the worker thread.
                        values[n] = e.Message;
                    }
                    finally
                    {
                        client.Disconnect();
                    }
                });
                clients[i].Start();
            }
            // Waits up to 60 s for the sessions; go is set even if some clients never signalled
            // ready.
            ready.Wait(60000);
            go.Set();
            foreach (Thread client in clients)
                client.Join();
            // Every slot must hold 5.5f; a stored error message or an unset null fails the check.
            Assert.All(values, value => Assert.Equal(5.5f, value));
        }

        [Fact]
        public void ServerNameReadsAndWritesTheSettings()
        {
            NodeId name = m_s.Client.TranslateBrowsePathsToNodeIds("/Objects/Server/VendorServerInfo/ServerName");
            // The fixture wrote this name into the settings when the server started.
            Assert.Equal("Test server", m_s.Client.Read(name));
            Assert.Equal(StatusCodes.Good, m_s.Client.Write(name, "Renamed"));
            // The write is persisted: a fresh Load of the settings file shows the new name.
            Assert.Equal("Renamed", AppSettings.Load().ServerName);
        }
    }
}

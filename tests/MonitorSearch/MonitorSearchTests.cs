/*
 * Tests the server's MonitorSearch object by calling its methods through the client from the
 * shared fixture, each against a small local counterpart started inside the test: an SLP agent, a
 * SOAP gateway, a relay or the fixture's Modbus device. Every call goes through Call, which
 * resolves the method by name under the MonitorSearch node. SLP traffic is pinned to loopback
 * through static SlpClient settings, so the agent's port has to be set before each search. The
 * last two tests drive the SearchRS232MonitorProgram state machine with Start, Suspend, Resume and
 * Halt, checking the state it ends in and that repeated aborts leave standard input open.
 */
using System;
using Opc;
using Opc.Types;
using Xunit;

namespace Tests.MonitorSearch
{
    /// <summary>
    /// MonitorSearch in the server as its start runs it (with the stand-in Modbus monitor), called
    /// through the client; SLP searches go to 127.0.0.1 only.
    /// </summary>
    public class MonitorSearchTests : IClassFixture<Tests.Modbus.ServerWithMonitor>
    {
        /// <summary>
        /// Shared with every test in the class through IClassFixture, so the same server and client
        /// serve all tests here.
        /// </summary>
        private Tests.Modbus.ServerWithMonitor m_server;
        /// <summary>
        /// NodeId of the MonitorSearch object, resolved once in the constructor; every Call passes
        /// it both as the object and as the start of the method's browse path.
        /// </summary>
        private NodeId m_search;

        public MonitorSearchTests(Tests.Modbus.ServerWithMonitor server)
        {
            // Static setting read by SlpClient, so it holds for every test in the process; set
            // before any SLP search runs.
            Slp.SlpClient.TargetAddress = "127.0.0.1";
            m_server = server;
            m_search = server.Client.TranslateBrowsePathsToNodeIds("/Objects/Server/MonitorSearch");
        }

        /// <summary>
        /// Looks up the method by browse name relative to the MonitorSearch node on every call,
        /// then invokes it on that node and returns its output arguments.
        /// </summary>
        private Variant[] Call(string method, params Variant[] args)
        {
            return m_server.Client.Call(m_search, m_server.Client.TranslateBrowsePathsToNodeIds(method, m_search), args);
        }

        [Fact]
        public void SlpSearchFindsTheAgentAndSlpFindAttributesReturnsItsAttributes()
        {
            // The agent serves one service URL with an attribute list; the tests read its Port
            // property afterwards to learn where it listens.
            using (Slp.SlpAgent agent = new Slp.SlpAgent(0, "service:pchmonitor://127.0.0.1", "(type=1026),(serial=4711)"))
            {
                // Static as well: each test points the client at its own agent before searching.
                Slp.SlpClient.TargetPort = agent.Port;
                Variant[] found = Call("SlpSearch", new Variant(""), new Variant(""), new Variant(""), new Variant(300));
                Assert.Equal(new[] { "127.0.0.1,service:pchmonitor://127.0.0.1" }, (string[])found[0].ConvertToObject());
                Assert.Equal("127.0.0.1", found[1].ConvertToObject());

                // The service URL and address returned by the search are passed back here to ask
                // that agent for its attributes.
                Variant[] attributes = Call("SlpFindAttributes", new Variant("service:pchmonitor://127.0.0.1"), new Variant("127.0.0.1"), new Variant(""), new Variant(1000));
                Assert.Equal("(type=1026),(serial=4711)", attributes[0].ConvertToObject());
            }
        }

        [Fact]
        public void SlpSearchInAScopeTheAgentDoesNotServeFindsNothing()
        {
            using (Slp.SlpAgent agent = new Slp.SlpAgent(0, "service:pchmonitor://127.0.0.1", "(type=1026),(serial=4711)"))
            {
                Slp.SlpClient.TargetPort = agent.Port;
                // The agent serves no scope named OTHER, so the found list comes back empty rather
                // than as an error.
                Variant[] found = Call("SlpSearch", new Variant("service:pchmonitor"), new Variant(""), new Variant("OTHER"), new Variant(300));
                Assert.Empty((string[])found[0].ConvertToObject());
            }
        }

        [Fact]
        public void HttpPingAnswersWithTheGatewaysVersion()
        {
            // The gateway listens on a port FreePort reports as unused on loopback.
            int port = Tests.Modbus.ServerWithMonitor.FreePort();
            using (SoapGateway.Gateway gateway = new SoapGateway.Gateway(port))
            {
                Variant[] reply = Call("HttpPing", new Variant("http://127.0.0.1:" + port + "/"), new Variant(1));
                // With 1 as the second argument the reply is the full three-part version string;
                // with 0, on the next line, only its first two parts.
                Assert.Equal("2.1.17", reply[0].ConvertToObject());
                Assert.Equal("2.1", Call("HttpPing", new Variant("http://127.0.0.1:" + port + "/"), new Variant(0))[0].ConvertToObject());
            }
        }

        [Fact]
        public void GetInternetPortsListsThePortsOnTheRelay()
        {
            int port = Tests.Modbus.ServerWithMonitor.FreePort();
            using (AzureRelay.Relay relay = new AzureRelay.Relay(port))
            {
                relay.Announce("monitor-4711");
                Variant[] ports = Call("GetInternetPorts", new Variant("sb://127.0.0.1:" + port + "/"));
                Assert.Equal(new[] { "monitor-4711" }, (string[])ports[0].ConvertToObject());
            }
        }

        [Fact]
        public void MissingArgumentsAreRefused()
        {
            // HttpPing gets only its URL; the server refuses the call with BadArgumentsMissing
            // instead of attempting port 1.
            OpcException refused = Assert.Throws<OpcException>(() => Call("HttpPing", new Variant("http://127.0.0.1:1/")));
            Assert.Equal(StatusCodes.BadArgumentsMissing, refused.Status);
        }

        [Fact]
        public void Fix10xxBaudrateSetsTheMonitorsBaudrateRegister()
        {
            // Targets the fixture's Modbus device over TCP at its own port; 1000 is passed as the
            // last argument.
            Call("Fix10xxBaudrate", new Variant("TCP"), new Variant(0), new Variant(19200), new Variant("Modbus_TCP"), new Variant(1),
                new Variant("127.0.0.1:" + m_server.Device.Port), new Variant(1000));
            // After asking for 19200 baud, the test expects 192 in the device register named by
            // BAUDRATE_REGISTER.
            Assert.Equal(192, m_server.Device[global::MonitorSearch.Fix10xxBaudrate.BAUDRATE_REGISTER]);
        }

        [Fact]
        public void Fix10xxBaudrateRefusesABaudrateNo10xxMonitorHas()
        {
            OpcException refused = Assert.Throws<OpcException>(() => Call("Fix10xxBaudrate", new Variant("TCP"), new Variant(0), new Variant(1234),
                new Variant("Modbus_TCP"), new Variant(1), new Variant("127.0.0.1:1"), new Variant(500)));
            Assert.Equal(StatusCodes.BadOutOfRange, refused.Status);
        }

        [Fact]
        public void SearchProgramStartsAndHaltsWithoutFindings()
        {
            // no serial monitor can be had here: the search finds none
            NodeId program = m_server.Client.TranslateBrowsePathsToNodeIds("SearchRS232MonitorProgram", m_search);
            // CurrentState/Number under the program node holds the numeric id of the program's
            // current state.
            NodeId number = m_server.Client.TranslateBrowsePathsToNodeIds("CurrentState/Number", program);
            m_server.Client.Call(program, m_server.Client.TranslateBrowsePathsToNodeIds("Start", program));
            // a suspended search resumes on a new thread
            m_server.Client.Call(program, m_server.Client.TranslateBrowsePathsToNodeIds("Suspend", program));
            m_server.Client.Call(program, m_server.Client.TranslateBrowsePathsToNodeIds("Resume", program));
            m_server.Client.Call(program, m_server.Client.TranslateBrowsePathsToNodeIds("Halt", program));
            // After Halt the program is expected to report state number 4.
            Assert.Equal(4u, m_server.Client.Read(number));
            Assert.Empty((string[])m_server.Client.Read(m_server.Client.TranslateBrowsePathsToNodeIds("FoundMonitors", program)));
        }

        [Fact]
        public void HaltingTheSearchWhileItOpensAPortLeavesStandardInputOpen()
        {
            // Halt aborts the search's thread, often while it opens a serial port
            bool stdinOpen = System.IO.File.Exists("/proc/self/fd/0");
            // The node ids are resolved once, outside the loop, so each pass costs just two calls.
            NodeId program = m_server.Client.TranslateBrowsePathsToNodeIds("SearchRS232MonitorProgram", m_search);
            NodeId start = m_server.Client.TranslateBrowsePathsToNodeIds("Start", program);
            NodeId halt = m_server.Client.TranslateBrowsePathsToNodeIds("Halt", program);
            for (int i = 0; i < 500; i++)
            {
                m_server.Client.Call(program, start);
                // Sleeping 0 to 3 ms in turn lets Halt land at different points of the search's
                // start.
                System.Threading.Thread.Sleep(i % 4);
                m_server.Client.Call(program, halt);
            }
            // Collecting and waiting for finalizers makes any finalizer of an abandoned handle run
            // before descriptor 0 is checked again.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // /proc/self/fd/0 exists while the process's standard input is open, so its state must
            // match the one seen before the loop.
            Assert.Equal(stdinOpen, System.IO.File.Exists("/proc/self/fd/0"));
        }
    }
}

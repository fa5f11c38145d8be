using System;
using System.Threading;
using DRAVAVAN.ServerSettings;
using Opc;
using Opc.Types;
using Xunit;

namespace Tests.MonitorSearch
{
    /// <summary>
    /// The server as its start runs it, on a free port, with one client session; SLP searches go
    /// to 127.0.0.1 only.
    /// </summary>
    public class MonitorSearchServer : IDisposable
    {
        public OpcTcpServer Server;
        public OpcTcpClient Client = new OpcTcpClient();
        public NodeId Search;

        public MonitorSearchServer()
        {
            Slp.SlpClient.TargetAddress = "127.0.0.1";
            AppSettings.Load(AppSettings.CurrentFolderFilePath).ServerPort = Tests.Opc.StackTests.FreePort();
            Thread listen;
            Server = OpcServer.Program.Start(out listen);
            Client.Connect(new Uri("opc.tcp://127.0.0.1:" + AppSettings.Default.ServerPort), MessageSecurityMode.None);
            Client.CreateSession();
            Client.ActivateSession();
            Search = Client.TranslateBrowsePathsToNodeIds("/Objects/Server/MonitorSearch");
        }

        public Variant[] Call(string method, params Variant[] args)
        {
            return Client.Call(Search, Client.TranslateBrowsePathsToNodeIds(method, Search), args);
        }

        public void Dispose()
        {
            Client.Disconnect();
            Server.Dispose();
        }
    }

    public class MonitorSearchTests : IClassFixture<MonitorSearchServer>
    {
        private MonitorSearchServer m_server;

        public MonitorSearchTests(MonitorSearchServer server)
        {
            m_server = server;
        }

        [Fact]
        public void SlpSearchFindsTheAgentAndSlpFindAttributesReturnsItsAttributes()
        {
            using (Slp.SlpAgent agent = new Slp.SlpAgent(0, "service:pchmonitor://127.0.0.1", "(type=1026),(serial=4711)"))
            {
                Slp.SlpClient.TargetPort = agent.Port;
                Variant[] found = m_server.Call("SlpSearch", new Variant(""), new Variant(""), new Variant(""), new Variant(300));
                Assert.Equal(new[] { "127.0.0.1,service:pchmonitor://127.0.0.1" }, (string[])found[0].ConvertToObject());
                Assert.Equal("127.0.0.1", found[1].ConvertToObject());

                Variant[] attributes = m_server.Call("SlpFindAttributes", new Variant("service:pchmonitor://127.0.0.1"), new Variant("127.0.0.1"), new Variant(""), new Variant(1000));
                Assert.Equal("(type=1026),(serial=4711)", attributes[0].ConvertToObject());
            }
        }

        [Fact]
        public void SlpSearchLeavesOutAgentsOfThePreviousResponseList()
        {
            using (Slp.SlpAgent agent = new Slp.SlpAgent(0, "service:pchmonitor://127.0.0.1", "(type=1026)"))
            {
                Slp.SlpClient.TargetPort = agent.Port;
                Variant[] found = m_server.Call("SlpSearch", new Variant("service:pchmonitor"), new Variant("127.0.0.1"), new Variant("DEFAULT"), new Variant(200));
                Assert.Empty((string[])found[0].ConvertToObject());
            }
        }

        [Fact]
        public void HttpPingAnswersWithTheGatewaysVersion()
        {
            int port = Tests.Opc.StackTests.FreePort();
            using (SoapGateway.Gateway gateway = new SoapGateway.Gateway(port))
            {
                Variant[] reply = m_server.Call("HttpPing", new Variant("http://127.0.0.1:" + port + "/"), new Variant(1));
                Assert.Equal("2.1.17", reply[0].ConvertToObject());
                Assert.Equal("2.1", m_server.Call("HttpPing", new Variant("http://127.0.0.1:" + port + "/"), new Variant(0))[0].ConvertToObject());
            }
        }

        [Fact]
        public void MissingArgumentsAreRefused()
        {
            OpcException refused = Assert.Throws<OpcException>(() => m_server.Call("HttpPing", new Variant("http://127.0.0.1:1/")));
            Assert.Equal(StatusCodes.BadArgumentsMissing, refused.Status);
        }

        [Fact]
        public void Fix10xxBaudrateRefusesABaudrateNo10xxMonitorHas()
        {
            OpcException refused = Assert.Throws<OpcException>(() => m_server.Call("Fix10xxBaudrate", new Variant("TCP"), new Variant(0), new Variant(1234),
                new Variant("Modbus_TCP"), new Variant(1), new Variant("127.0.0.1:1"), new Variant(500)));
            Assert.Equal(StatusCodes.BadOutOfRange, refused.Status);
        }

        [Fact]
        public void SearchProgramStartsAndHaltsWithoutFindings()
        {
            // no serial monitor can be had here: the search finds none
            NodeId program = m_server.Client.TranslateBrowsePathsToNodeIds("SearchRS232MonitorProgram", m_server.Search);
            NodeId number = m_server.Client.TranslateBrowsePathsToNodeIds("CurrentState/Number", program);
            m_server.Client.Call(program, m_server.Client.TranslateBrowsePathsToNodeIds("Start", program));
            m_server.Client.Call(program, m_server.Client.TranslateBrowsePathsToNodeIds("Halt", program));
            Assert.Equal(4u, m_server.Client.Read(number));
            Assert.Empty((string[])m_server.Client.Read(m_server.Client.TranslateBrowsePathsToNodeIds("FoundMonitors", program)));
        }
    }
}

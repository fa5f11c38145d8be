/*
 * Exercises the OPC UA client end to end against the real server, which the fixture starts once
 * per test class from a freshly deleted SQLite database on a loopback port found free. Each test
 * builds its own client through Connect, which opens the channel with no security, creates a
 * session and by default activates it anonymously; tests that need an unactivated session pass
 * false. Because every test in the class shares one server and store, tests that change server
 * state, such as the diagnostics enabled flag, write it back in a finally block. Some tests add
 * nodes or users directly through the server object rather than over the wire, then check what the
 * client sees.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using DRAVAVAN.ServerSettings;
using Opc;
using Opc.Types;
using Xunit;

namespace Tests.Opc
{
    /// <summary>
    /// The server, started once through its own start code on a free loopback port.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public OpcTcpServer Server;
        public int Port;

        public ServerFixture()
        {
            // The port is picked before the settings are written, so the server listens where
            // Connect later dials.
            Port = StackTests.FreePort();
            // a fresh database: the start builds it from the namespace-0 seed
            System.IO.File.Delete(AppSettings.CommonAppDataSqliteDbPath);
            AppSettings.Load(AppSettings.CurrentFolderFilePath).ServerPort = Port;
            Thread listenThread;
            // The out thread is discarded; only the returned server is kept, for Dispose and for
            // direct access to its store and users.
            Server = OpcServer.Program.Start(out listenThread);
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class ClientTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// A writable node that tests toggle to true; each such test writes false back so later
        /// tests start from the same value.
        /// </summary>
        static readonly NodeId EnabledFlag = new NodeId(NodeIds.Server_ServerDiagnostics_EnabledFlag);
        /// <summary>
        /// Used both as an expected translate result and as the start node of a relative browse
        /// path.
        /// </summary>
        static readonly NodeId ServerStatus = new NodeId(2256, 0); // Server_ServerStatus
        ServerFixture m_server;

        public ClientTests(ServerFixture server)
        {
            m_server = server;
        }

        /// <summary>
        /// Every test gets its own connection. With activate false the session is created but left
        /// unactivated, so the test can activate it itself, for example with a user token.
        /// </summary>
        OpcTcpClient Connect(bool activate = true)
        {
            OpcTcpClient client = new OpcTcpClient();
            client.Connect(new Uri("opc.tcp://127.0.0.1:" + m_server.Port), MessageSecurityMode.None, "http://opcfoundation.org/UA/SecurityPolicy#None", 65535, null);
            client.CreateSession();
            if (activate)
                client.ActivateSession(null, null);
            return client;
        }

        [Fact]
        public void ConnectFindsServerAndEndpointAndOpensSession()
        {
            OpcTcpClient client = Connect(false);
            // FindServers and GetEndpoints work before activation; Single also asserts the server
            // exposes exactly one endpoint.
            Assert.Equal("DRAVAVAN OPC Server", client.FindServers()[0].ApplicationName.Text);
            EndpointDescription endpoint = client.GetEndpoints().Single();
            Assert.EndsWith("uatcp-uasc-uabinary", endpoint.TransportProfileUri);
            Assert.Equal(MessageSecurityMode.None, endpoint.SecurityMode);
            // Reading the state only after activation shows the activated session now serves
            // reads.
            client.ActivateSession(null, null);
            Assert.Equal((int)ServerState.Running, client.Read(new NodeId(NodeIds.Server_ServerStatus_State)));
            client.CloseSession();
            client.Disconnect();
        }

        [Fact]
        public void ReadAndReadByPath()
        {
            OpcTcpClient client = Connect();
            // An absolute path is resolved from the root, while the relative path on the next line
            // is resolved from the given node and read for the given attribute.
            Assert.Equal("DRAVAVAN Engineering", client.ReadByPath("/Objects/Server/ServerStatus/BuildInfo/ManufacturerName"));
            Assert.Equal("DRAVAVAN OPC Server", client.ReadByPath("BuildInfo/ProductName", ServerStatus, AttributeIds.Value));
            Assert.Equal(new QualifiedName("Server").Name, ((QualifiedName)client.Read(new NodeId(NodeIds.Server), AttributeIds.BrowseName)).Name);
            // BaseVariableType (i=62) is abstract in the seed
            Assert.Equal(true, client.Read(new NodeId(62, 0), AttributeIds.IsAbstract));
            // names beyond ASCII come back whole from the SQLite store
            NodeId unit = new NodeId("Test.Unit", 0);
            // The node is written straight into the server's store, bypassing the client, and then
            // read back over the wire.
            m_server.Server.DataStore.CreateNode(new ObjectNode() { NodeId = unit, NodeClass = NodeClass.Object, BrowseName = "Einheit", DisplayName = "Drehzahl µm/s", References = new System.Collections.Generic.List<ReferenceNode>() });
            Assert.Equal("Drehzahl µm/s", ((LocalizedText)client.Read(unit, AttributeIds.DisplayName)).Text);

            (object value, StatusCodes status)[] all = client.Read(new NodeId(NodeIds.Server), true);
            Assert.Equal(Enum.GetValues(typeof(AttributeIds)).Length, all.Length);
            Assert.Equal((int)NodeClass.Object, all[(int)AttributeIds.NodeClass - 1].value);
            // An object node has no Value attribute, so that entry carries a non-Good status
            // instead of making the whole read throw.
            Assert.NotEqual(StatusCodes.Good, all[(int)AttributeIds.Value - 1].status);
            client.Disconnect();
        }

        [Fact]
        public void WriteThenReadBack()
        {
            OpcTcpClient client = Connect();
            try
            {
                Assert.Equal(StatusCodes.Good, client.Write(EnabledFlag, true));
                Assert.Equal(true, client.Read(EnabledFlag));
            }
            finally
            {
                // Runs even when an assertion fails, because the flag lives in the shared server
                // that later tests read.
                client.Write(EnabledFlag, false);
                client.Disconnect();
            }
        }

        [Fact]
        public void BrowseListsTheChildren()
        {
            OpcTcpClient client = Connect();
            // The names are sorted before comparing, so the order in which the server returns the
            // children doesn't matter.
            ReferenceDescription[] children = client.Browse(new NodeId(NodeIds.RootFolder), ReferenceTypeIds.HierarchicalReferences, BrowseDirection.Forward);
            Assert.Equal(new[] { "Objects", "Types", "Views" }, children.Select(c => c.BrowseName.Name).OrderBy(n => n));
            Assert.Equal(new NodeId(NodeIds.ObjectsFolder), children.First(c => c.BrowseName.Name == "Objects").NodeId);
            client.Disconnect();
        }

        [Fact]
        public void TranslateBrowsePathsFindsAndMisses()
        {
            OpcTcpClient client = Connect();
            // A path is accepted with or without a leading slash; a path with an element that
            // doesn't exist gives null rather than an exception.
            Assert.Equal(new NodeId(NodeIds.Server_ServerStatus_State), client.TranslateBrowsePathsToNodeIds("Objects/Server/ServerStatus/State"));
            Assert.Null(client.TranslateBrowsePathsToNodeIds("/Objects/NoSuchNode/Info/XmlType"));
            // Each name is resolved below the start node separately, and a name that doesn't
            // resolve leaves null in its own slot.
            NodeId[] nodes = client.TranslateBrowsePathsToNodeIds(new NodeId(NodeIds.Server), "ServerStatus", "NoSuchChild");
            Assert.Equal(ServerStatus, nodes[0]);
            Assert.Null(nodes[1]);
            client.Disconnect();
        }

        [Fact]
        public void CallRunsTheMethodNode()
        {
            NodeId method = new NodeId("Test.Length", 1);
            // The method node carries its delegate, which is run on Call with the input variants;
            // "abcde" gives a Length of 5.
            m_server.Server.DataStore.CreateNode(new MethodNodeExecuteable(args => new Variant[] { new Variant(((string)args[0]).Length) }) { NodeId = method, BrowseName = "Length" });
            OpcTcpClient client = Connect();
            Variant[] output = client.Call(null, method, new Variant("abcde"));
            Assert.Equal(5, output[0].ConvertToObject());
            client.Disconnect();
        }

        [Fact]
        public void PublishReturnsTheWrittenChange()
        {
            OpcTcpClient client = Connect();
            try
            {
                uint subscription = client.CreateSubscription(100, 60, 5);
                // Client handle 7 tags the item so its notifications can be picked out of the
                // Publish results.
                client.CreateMonitoredItems(subscription, new NodeId[] { EnabledFlag }, new uint[] { 7 }, 10);
                // a namespace no store holds
                Assert.Throws<OpcException>(() => client.CreateMonitoredItems(subscription, new NodeId[] { new NodeId(1, 9) }, new uint[] { 8 }, 10));
                client.Write(EnabledFlag, true);

                MonitoredItemNotification change = null;
                // A publish can return notifications that lack the change, such as the initial
                // false value, so up to 20 publishes are polled for a handle-7 entry that carries
                // true.
                for (int i = 0; i < 20 && change == null; i++)
                {
                    change = client.Publish().SelectMany(n => n.MonitoredItems).FirstOrDefault(m => m.ClientHandle == 7 && true.Equals(m.Value.Value.ConvertToObject()));
                }
                Assert.NotNull(change);
            }
            finally
            {
                client.Write(EnabledFlag, false);
                client.Disconnect();
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            // Users is a mutable map on the server, so the entry added here is checked by the
            // activation below.
            m_server.Server.Users["operator"] = "secret";
            OpcTcpClient client = Connect(false);
            UserNameIdentityToken token = new UserNameIdentityToken() { PolicyId = "UserName", UserName = "operator", Password = Encoding.ASCII.GetBytes("wrong") };
            // The wrong password fails activation with BadUserAccessDenied, yet the same client
            // can then activate with the right password.
            OpcException refused = Assert.Throws<OpcException>(() => client.ActivateSession(token));
            Assert.Equal(StatusCodes.BadUserAccessDenied, refused.Status);
            token.Password = Encoding.ASCII.GetBytes("secret");
            client.ActivateSession(token);
            client.Disconnect();
        }

        [Fact]
        public void ReadOfUnknownNodeGivesItsBadStatus()
        {
            OpcTcpClient client = Connect();
            // A Value read of an id the store doesn't hold throws an OpcException that carries the
            // store's status.
            OpcException error = Assert.Throws<OpcException>(() => client.Read(new NodeId(999999, 0)));
            // the SQLite store answers an id it doesn't hold with BadNodeIdInvalid
            Assert.Equal(StatusCodes.BadNodeIdInvalid, error.Status);
            // For the DisplayName attribute of the same unknown node, the test expects
            // BadNodeIdExists instead.
            Assert.Equal(StatusCodes.BadNodeIdExists, Assert.Throws<OpcException>(() => client.Read(new NodeId(999999, 0), AttributeIds.DisplayName)).Status);
            client.Disconnect();
        }

        [Fact]
        public void ConnectToAbsentServerFailsWithinTheTimeout()
        {
            // Timeout is in milliseconds, as the stopwatch comparison shows. Nothing listens on a
            // freshly freed port, so Connect must throw and do so before the timeout elapses.
            OpcTcpClient client = new OpcTcpClient() { Timeout = 2000 };
            Stopwatch watch = Stopwatch.StartNew();
            Assert.Throws<OpcException>(() => client.Connect(new Uri("opc.tcp://127.0.0.1:" + StackTests.FreePort()), MessageSecurityMode.None));
            Assert.True(watch.ElapsedMilliseconds < client.Timeout);
        }
    }
}

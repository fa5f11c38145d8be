using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Threading;
using DRAVAVAN.ServerSettings;
using Opc;
using Opc.Plugin;
using Opc.Types;
using Xml = Opc.Serializing.Xml;

namespace OpcServer
{
    /// <summary>
    /// The OPC UA server's start: it takes its settings from AppSettings.Default, builds the
    /// namespace-0 database from NodeSet0.xml when there is none yet, listens, and initialises the
    /// plugins once the data stores are initialised.
    /// </summary>
    public class Program
    {
        const string SERVER_URI = "urn:DRAVAVANEngineering:OPCServer";

        const string CREATE_NODES_TABLE = "CREATE TABLE Nodes (Identifier TEXT PRIMARY KEY, NodeClass INTEGER, BrowseName TEXT, DisplayName TEXT, Description TEXT, WriteMask INTEGER, UserWriteMask INTEGER, IsAbstract INTEGER, Symmetric INTEGER, InverseName TEXT, ContainsNoLoops INTEGER, EventNotifier INTEGER, Value BLOB, DataType TEXT, ValueRank INTEGER, ArrayDimensions TEXT, AccessLevel INTEGER, UserAccessLevel INTEGER, MinimumSamplingInterval REAL, Historizing INTEGER, Executable INTEGER, UserExecutable INTEGER, Namespace INTEGER, [References] BLOB)";

        static void Main(string[] args)
        {
            Thread listenThread;
            OpcTcpServer server = Start(out listenThread);
            Console.WriteLine("OPC UA server listening on port " + AppSettings.Default.ServerPort);
            // StartListen returns only when the listener goes down.
            listenThread.Join();
            server.Dispose();
        }

        /// <summary>
        /// Starts the server on a background thread and returns once its data stores are
        /// initialised and its plugins are too.
        /// </summary>
        public static OpcTcpServer Start(out Thread listenThread)
        {
            // The common data folder gets its settings and database from the copies beside the
            // program, or, for the database, from the namespace-0 seed.
            if (!File.Exists(AppSettings.CommonAppDataFilePath))
            {
                File.Copy(AppSettings.CurrentFolderFilePath, AppSettings.CommonAppDataFilePath);
            }
            if (!File.Exists(AppSettings.CommonAppDataSqliteDbPath))
            {
                if (File.Exists(AppSettings.CurrentFolderSqliteDbPath))
                {
                    File.Copy(AppSettings.CurrentFolderSqliteDbPath, AppSettings.CommonAppDataSqliteDbPath);
                }
                else
                {
                    CreateDatabase(AppSettings.CommonAppDataSqliteDbPath, Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "NodeSet0.xml"));
                }
            }

            AppSettings settings = AppSettings.Default;
            OpcTcpServer server = new OpcTcpServer(null, AppSettings.CommonAppDataSqliteDbPath);

            // StartListen initialises the data stores, writes the start time and then blocks in
            // its accept loop: a new start time tells that the stores are ready.
            NodeId startTime = new NodeId(NodeIds.Server_ServerStatus_StartTime);
            DateTime before = server.DataStore.ReadNodeAttribute<DateTime>(startTime, AttributeIds.Value);
            listenThread = new Thread(() => server.StartListen(settings.ServerName, SERVER_URI, settings.ServerPort));
            listenThread.IsBackground = true;
            listenThread.Start();
            while (server.DataStore.ReadNodeAttribute<DateTime>(startTime, AttributeIds.Value) == before)
            {
                if (!listenThread.IsAlive)
                {
                    throw new Exception("The server could not start listening on port " + settings.ServerPort);
                }
                Thread.Sleep(50);
            }

            foreach (IPlugin plugin in CreatePlugins())
            {
                plugin.Initialize(server);
            }
            return server;
        }

        static IPlugin[] CreatePlugins()
        {
            return new IPlugin[] { new DRAVAVAN.MonitorControlPlugin() };
        }

        /// <summary>
        /// Creates the database file with its Nodes table and writes the seed's nodes into it
        /// through DataStoreSqlite.
        /// </summary>
        static void CreateDatabase(string path, string seedPath)
        {
            IntPtr db;
            if (SQLite3Api.sqlite3_open_v2(path, out db, SQLITE_OPEN.READWRITE | SQLITE_OPEN.CREATE, IntPtr.Zero) != SqliteErrors.OK)
            {
                throw new Exception("Couldn't create db file: " + path);
            }
            IntPtr errMsg;
            SqliteErrors result = SQLite3Api.sqlite3_exec(db, Encoding.UTF8.GetBytes(CREATE_NODES_TABLE + "\0"), IntPtr.Zero, IntPtr.Zero, out errMsg);
            SQLite3Api.sqlite3_close(db);
            if (result != SqliteErrors.OK)
            {
                File.Delete(path);
                throw new Exception("Couldn't create the Nodes table in " + path);
            }

            List<INode> nodes = new List<INode>();
            foreach (Xml.Node seed in Xml.NodeStructures.Load(seedPath).Nodes)
            {
                nodes.Add(ToNode(seed));
            }
            DataStoreSqlite store = new DataStoreSqlite("http://opcfoundation.org/UA/", 0, path);
            store.CreateNodes(nodes);
            store.Dispose();
        }

        static INode ToNode(Xml.Node seed)
        {
            INode node;
            switch (seed.NodeClass)
            {
                case NodeClass.Object:
                    node = new ObjectNode() { EventNotifier = seed.EventNotifier };
                    break;
                case NodeClass.Variable:
                    node = new VariableNode() { Value = seed.Value, DataType = seed.DataType, ValueRank = seed.ValueRank, ArrayDimensions = seed.ArrayDimensions, AccessLevel = seed.AccessLevel, UserAccessLevel = seed.UserAccessLevel, MinimumSamplingInterval = seed.MinimumSamplingInterval, Historizing = seed.Historizing };
                    break;
                case NodeClass.Method:
                    node = new MethodNode() { Executable = seed.Executable, UserExecutable = seed.UserExecutable };
                    break;
                case NodeClass.ObjectType:
                    node = new ObjectTypeNode() { IsAbstract = seed.IsAbstract };
                    break;
                case NodeClass.VariableType:
                    node = new VariableTypeNode() { Value = seed.Value, DataType = seed.DataType, ValueRank = seed.ValueRank, ArrayDimensions = seed.ArrayDimensions, IsAbstract = seed.IsAbstract };
                    break;
                case NodeClass.ReferenceType:
                    node = new ReferenceTypeNode() { IsAbstract = seed.IsAbstract, Symmetric = seed.Symmetric, InverseName = seed.InverseName };
                    break;
                case NodeClass.DataType:
                    node = new DataTypeNode() { IsAbstract = seed.IsAbstract };
                    break;
                default:
                    node = new ViewNode() { ContainsNoLoops = seed.ContainsNoLoops, EventNotifier = seed.EventNotifier };
                    break;
            }
            node.NodeId = seed.NodeId;
            node.NodeClass = seed.NodeClass;
            node.BrowseName = seed.BrowseName;
            node.DisplayName = seed.DisplayName;
            node.Description = seed.Description;
            node.WriteMask = seed.WriteMask;
            node.UserWriteMask = seed.UserWriteMask;
            node.References = new List<ReferenceNode>();
            foreach (Xml.Reference reference in seed.References)
            {
                node.References.Add(new ReferenceNode((ReferenceTypeIds)reference.Type.Numeric, reference.NodeId, reference.Forward));
            }
            return node;
        }
    }
}

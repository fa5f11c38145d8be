/*
 * Implements an OPC UA server over the opc.tcp binary protocol with a single unsecured endpoint.
 * OpcTcpServer builds the endpoint and token-policy descriptions and initializes a SQLite-backed
 * MasterDataStore wired to a SubscriptionManager. It then blocks in an accept loop that wraps each
 * session in a nested ClientConnection. Each connection reads frames on its own thread, handles
 * secure-channel open and close inline, joins chunked messages and hands every other message to a
 * pool thread, which decodes it, checks login, dispatches it by exact request type and sends the
 * reply. Call and Publish may reply later from another thread. ClientExit lets the server drop a
 * connection's subscriptions and data-store session.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using Opc.Serializing;
using Opc.Types;

namespace Opc
{
    #region TCP Server

        /// <summary>
        /// A server using the opc.tcp binary protocol
        /// </summary>
        public class OpcTcpServer : IDisposable
        {
            /// <summary>
            /// One trace source for the whole server. ClientConnection writes through it as well;
            /// it can reach this private static field because it is declared inside OpcTcpServer.
            /// </summary>
            private static TraceSource Log = new TraceSource("Opc");

            /// <summary>
            /// Marker response for handlers whose real reply is sent later from another thread.
            /// ProcessMessage and PublishAsyncThread check for this type and return before
            /// transmitting, so on the paths shown an instance is never encoded.
            /// </summary>
            public class DontSendResponseNow : IOpcResponse
            {
                /// <summary>
                /// Gets or sets the response header.
                /// </summary>
                /// <value>The response header.</value>
                public ResponseHeader ResponseHeader
                {
                    // Each read builds a new header and the setter discards its value, so nothing
                    // written into this header, for example by SetDiagnostic, is kept.
                    get { return new ResponseHeader(); }
                    set { }
                }

                /// <summary>
                /// The id used to uniquely identify the type when encoded in an XML or binary stream.
                /// </summary>
                /// <value>The binary encoding id.</value>
                public NodeIds BinaryEncodingId
                {
                    get
                    {
                        // The default enum value is harmless here because the code returns before
                        // this object could be serialized.
                        return default(NodeIds);
                    }
                }
            }

            #region Members

            /// <summary>
            /// Filled in by StartListen and null until then. The same instance is referenced from
            /// the endpoint description and returned first by FindServers.
            /// </summary>
            private ApplicationDescription m_Server = null;
            private EndpointDescription[] m_Endpoints = null;
            /// <summary>
            /// Concurrent dictionary used as a set of live connections, with each key mapped to
            /// itself. The accept loop adds entries, client_ClientExit removes them on whichever
            /// thread raises ClientExit, and Dispose empties it.
            /// </summary>
            private ConcurrentDictionary<ClientConnection, ClientConnection> m_clients = new ConcurrentDictionary<ClientConnection, ClientConnection>();
            private MasterDataStore m_DataStore;
            private byte[] m_certificate;
            /// <summary>
            /// Token policies fixed once in StartListen. Changing AllowAnonymousAccess afterwards
            /// alters what ActivateSession accepts, but not what the endpoint advertises.
            /// </summary>
            private UserTokenPolicy[] m_loginMethods;
            private SubscriptionManager m_subscriptionManager;
            private OpcListener m_listener;
            private bool m_allowAnonymousAccess = true;
            /// <summary>
            /// User name to password map that ActivateSession reads from worker threads. With the
            /// default string comparer, user names are matched exactly and are case-sensitive.
            /// </summary>
            private Dictionary<string, string> m_users = new Dictionary<string, string>();
            /// <summary>
            /// Counter for the next connection number. The first client gets 1, the next 2, and so
            /// on. Only the accept loop increments it, and the value becomes both the session
            /// NodeId and the secure channel id.
            /// </summary>
            private uint m_lastClientId = 1;
            /// <summary>
            /// Scratch buffer passed to every ConnectToClient call. Clients are accepted one at a
            /// time on the StartListen thread, so a single buffer serves all of them.
            /// </summary>
            private byte[] m_connectBuffer = new byte[8192];

            #endregion Members


            #region Properties

            /// <summary>
            /// Retrieves a reference to the underlying datastore.
            /// </summary>
            /// <value>The data store.</value>
            public MasterDataStore DataStore
            {
                get { return m_DataStore; }
                // Replacing the store here does not rebuild the subscription manager, which keeps
                // the store it got in the constructor. It also does not set Events on the new
                // store.
                set { m_DataStore = value; }

            }

            /// <summary>
            /// Contains the endpoints that the server supports, used in GetEndpoints.
            /// </summary>
            /// <value>The endpoints.</value>
            public EndpointDescription[] Endpoints
            {
                get { return m_Endpoints; }
                // StartListen overwrites this array once its setup step succeeds, so a value
                // assigned before StartListen does not survive it. GetEndpoints and CreateSession
                // hand out this same array instance.
                set { m_Endpoints = value; }
            }

            /// <summary>
            /// Contains information about this server, used in FindServers.
            /// </summary>
            /// <value>The server info.</value>
            public ApplicationDescription ServerInfo
            {
                // Null until StartListen has built the description.
                get { return m_Server; }
            }

            /// <summary>
            /// Certificate bytes from the constructor. The endpoint description and every
            /// CreateSession response carry this same array.
            /// </summary>
            public byte[] Certificate
            {
                get { return m_certificate; }
            }

            /// <summary>
            /// When set to true, there will be support for anonymous access, otherwise username is needed
            /// </summary>
            /// <value><c>true</c> if [allow anonymous access]; otherwise, <c>false</c>.</value>
            public bool AllowAnonymousAccess
            {
                get { return m_allowAnonymousAccess; }
                // Read once by StartListen to decide whether the Anonymous policy is advertised,
                // and again by every ActivateSession that carries an anonymous token or none.
                set { m_allowAnonymousAccess = value; }
            }

            /// <summary>
            /// Dictionary of username and password of users allowed to access this server
            /// </summary>
            /// <value>The users.</value>
            public Dictionary<string, string> Users
            {
                get { return m_users; }
                // ActivateSession looks users up through this property on every call, so a
                // replacement dictionary applies from the next activation on.
                set { m_users = value; }
            }

            #endregion Properties

            
            #region Public Methods

            /// <summary>
            /// Creates the store and then the subscription manager on top of it, and sets the
            /// store's Events to that manager so the two refer to each other. The store is not
            /// initialized here; StartListen calls Initialize before anything reads from it.
            /// </summary>
            public OpcTcpServer(byte[] certificate, string sqlite_db_path)
            {
                m_certificate = certificate;
                m_DataStore = new MasterDataStore(null, sqlite_db_path);
                m_subscriptionManager = new SubscriptionManager(m_DataStore);
                m_DataStore.Events = m_subscriptionManager;
            }

            private static string m_lastlog;
            private static DateTime m_lastlog_time;

            /// <summary>
            /// Suppresses an identical message logged again within one minute. Example: "X" at t=0
            /// is written, "X" at t=40 s is dropped, and "X" at t=70 s is written and restarts the
            /// window. Only the last message is remembered, so alternating A, B, A logs every call.
            /// </summary>
            public static void LogException(string message, Exception ex, EventLogEntryType type = EventLogEntryType.Error)
            {
                if (message == m_lastlog)
                {
                    if ((DateTime.Now - m_lastlog_time).TotalMinutes < 1)
                        return;
                }
                m_lastlog = message;
                m_lastlog_time = DateTime.Now;
                // Ensures the exception text that follows starts on its own line.
                if (!message.EndsWith("\n"))
                    message += "\r\n";
                string stacktrace = "";
                // Walks the InnerException chain from the outside in, appending each Message on
                // its own line. Only the first non-empty stack trace is kept. Example: outer "A"
                // with inner "B" gives "msg\r\nA\r\nB\r\nStacktrace: " followed by the outer
                // trace, or by the inner one when the outer trace is empty.
                while (ex != null)
                {
                    if (string.IsNullOrEmpty(stacktrace))
                        stacktrace = ex.StackTrace;
                    message += ex.Message + "\r\n";
                    ex = ex.InnerException;
                }
                message += "Stacktrace: " + stacktrace + "\r\n";
                Log.TraceEvent((TraceEventType)type, 0, message);
            }

            /// <summary>
            /// Reads the version text from VersionFile.xml in the directory of this class's
            /// assembly. Any failure returns an empty string, including a missing file, malformed
            /// XML or absent elements. StartListen treats the empty string as "no file version" and
            /// leaves the stored build information untouched.
            /// </summary>
            private string ReadVersionFromDisk()
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With a null resolver, Load does not fetch external DTDs or entities referenced
                // by the file.
                doc.XmlResolver = null;
                string fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location), "VersionFile.xml");
                try
                {
                    doc.Load(fileName);
                    // A missing element makes the indexer return null, and the resulting
                    // NullReferenceException falls into the empty catch below.
                    return doc["VersionFile"]["VersionString"].InnerText;

                }
                catch
                {

                }
                return "";
            }

            /// <summary>
            /// Sets the server up in a fixed order and then runs the accept loop on the calling
            /// thread. It does not return while clients are being accepted. The order is: listener,
            /// application and endpoint descriptions, store initialization, status nodes,
            /// stale-reference cleanup. A failure in the first three steps logs and returns before
            /// any client is accepted. Failures in the status or cleanup steps are logged and
            /// startup continues.
            /// </summary>
            public void StartListen(string serverName, string serverUri, int port)
            {
                try
                {
                    // Binds the listening port. If this throws or yields null, nothing else is set
                    // up.
                    m_listener = OpcBaseProtocol.CreateListener(port);
                }
                catch (Exception e)
                {
                    LogException("Couldn't initialize server socket", e, EventLogEntryType.Error);
                    return;
                }
                if (m_listener == null)
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "Couldn't create server connection. Closing down.");
                    return;
                }

                try
                {
                    m_Server = new ApplicationDescription();
                    m_Server.ApplicationName = serverName;
                    m_Server.ApplicationType = ApplicationType.Server;
                    m_Server.ApplicationUri = serverUri;
                    m_Server.ProductUri = "urn:DRAVAVANEngineering:OPCServer";
                    m_Server.DiscoveryUrls = new string[] { "opc.tcp://" + System.Net.Dns.GetHostName() + ":" + port + "/discovery" };

                    // setup endpoints
                    List<EndpointDescription> endpointList = new List<EndpointDescription>();
                    List<UserTokenPolicy> loginMethodList = new List<UserTokenPolicy>();
                    EndpointDescription endpoint = null;
                    UserTokenPolicy login = null;

                    // Anonymous login
                    if (m_allowAnonymousAccess)
                    {
                        // The Anonymous policy is only offered when anonymous access was enabled
                        // before this call. It is listed first, ahead of the UserName policy,
                        // which is always added.
                        login = new UserTokenPolicy();
                        login.PolicyId = "Anonymous";
                        login.TokenType = UserTokenType.Anonymous;
                        login.SecurityPolicyUri = "http://opcfoundation.org/UA/SecurityPolicy#None";
                        login.IssuedTokenType = null;
                        loginMethodList.Add(login);
                    }

                    // Username/password login
                    login = new UserTokenPolicy();
                    login.PolicyId = "UserName";
                    login.TokenType = UserTokenType.UserName;
                    login.SecurityPolicyUri = "http://opcfoundation.org/UA/SecurityPolicy#None";
                    login.IssuedTokenType = null;
                    loginMethodList.Add(login);

                    // Add Login options
                    m_loginMethods = loginMethodList.ToArray();

                    // no security
                    endpoint = new EndpointDescription();
                    endpoint.EndpointUrl = "opc.tcp://" + System.Net.Dns.GetHostName() + ":" + port + "/None";
                    endpoint.SecurityLevel = 0;
                    endpoint.SecurityMode = MessageSecurityMode.None;
                    endpoint.SecurityPolicyUri = "http://opcfoundation.org/UA/SecurityPolicy#None";
                    endpoint.Server = m_Server;
                    endpoint.TransportProfileUri = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";
                    // The endpoint carries the constructor's certificate bytes even though its
                    // security mode is None.
                    endpoint.ServerCertificate = m_certificate;

                    // Add Login options
                    endpoint.UserIdentityTokens = m_loginMethods;

                    // add endpoint to list
                    endpointList.Add(endpoint);

                    // convert endpoints to array
                    m_Endpoints = endpointList.ToArray();
                }
                catch (Exception e)
                {
                    LogException("Couldn't set up Appliaction data", e, EventLogEntryType.Error);
                    return;
                }

                try
                {
                    // Must succeed before the attribute reads and writes below. On failure the
                    // accept loop is never entered.
                    m_DataStore.Initialize();

                }
                catch (Exception e)
                {
                    LogException("Couldn't initialize datastore", e, EventLogEntryType.Error);
                    return;
                }

                try
                {
                    // The software version stored in the database is compared with the one in
                    // VersionFile.xml to detect a database last written by a different build.
                    string actual_version = m_DataStore.ReadNodeAttribute<string>(new NodeId(NodeIds.Server_ServerStatus_BuildInfo_SoftwareVersion), AttributeIds.Value);
                    // Example: stored "1.2" and file "1.3" trigger the rewrite block and store
                    // "1.3". An equal string, or an empty string from a missing file, skips the
                    // block.
                    string file_version = ReadVersionFromDisk();

                    // This is only done if another version of the OPC server is
                    // started using another binary and existing SQLite. It rewrites
                    // the VersionInfo of the server.

                    if (!string.IsNullOrEmpty(file_version) && file_version != actual_version)
                    {
                        // we have a new version!
                        m_DataStore.WriteNodeAttribute_no_validation<string[]>(new NodeId(NodeIds.Server_ServerArray), new string[] { ServerInfo.ApplicationUri }, AttributeIds.Value);
                        m_DataStore.WriteNodeAttribute_no_validation<ServerState>(new NodeId(NodeIds.Server_ServerStatus_State), ServerState.Running, AttributeIds.Value);
                        // GetCallingAssembly returns the assembly of the method that called
                        // StartListen. The build number here, and the file date on the next line,
                        // therefore come from the caller's assembly, not from this class's
                        // assembly.
                        m_DataStore.WriteNodeAttribute_no_validation<string>(new NodeId(NodeIds.Server_ServerStatus_BuildInfo_BuildNumber), System.Reflection.Assembly.GetCallingAssembly().GetName().Version.ToString(), AttributeIds.Value);
                        m_DataStore.WriteNodeAttribute_no_validation<DateTime>(new NodeId(NodeIds.Server_ServerStatus_BuildInfo_BuildDate), new FileInfo(System.Reflection.Assembly.GetCallingAssembly().Location).LastWriteTimeUtc, AttributeIds.Value);
                        m_DataStore.WriteNodeAttribute_no_validation<string>(new NodeId(NodeIds.Server_ServerStatus_BuildInfo_ManufacturerName), "DRAVAVAN Engineering", AttributeIds.Value);
                        m_DataStore.WriteNodeAttribute_no_validation<string>(new NodeId(NodeIds.Server_ServerStatus_BuildInfo_ProductName), "DRAVAVAN OPC Server", AttributeIds.Value);
                        m_DataStore.WriteNodeAttribute_no_validation<string>(new NodeId(NodeIds.Server_ServerStatus_BuildInfo_ProductUri), "CHT1051/Windows", AttributeIds.Value);

                        // Written last, so if any earlier write throws, the stored version stays
                        // old and the whole block runs again at the next start.
                        m_DataStore.WriteNodeAttribute_no_validation<string>(new NodeId(NodeIds.Server_ServerStatus_BuildInfo_SoftwareVersion), file_version, AttributeIds.Value);
                    }

                    // This is done each time the server starts up
                    m_DataStore.WriteNodeAttribute_no_validation<DateTime>(new NodeId(NodeIds.Server_ServerStatus_StartTime), DateTime.UtcNow, AttributeIds.Value);
                }
                catch (Exception e)
                {
                    // Startup continues even if these status nodes could not be written.
                    LogException("Couldn't set up base values", e, EventLogEntryType.Error);
                    // do nothing really, we should always have these elements?!
                }

                // delete all none namespace references, this handles the case of unlucky restarts
                // where the server didn't properly exit
                try
                {
                    // Removes Objects-folder references whose target namespace the store no longer
                    // contains. The target id of each reference is treated as a NodeId to read its
                    // namespace index.
                    INode objects_folder = DataStore.RetrieveNode(new NodeId(NodeIds.ObjectsFolder));
                    if (objects_folder != null && objects_folder.References != null)
                    {
                        foreach (ReferenceNode r in objects_folder.References)
                        {
                            if (!DataStore.ContainsNamespace(((NodeId)r.TargetId).Namespace))
                            {
                                // The argument order matches the RemoveReference call in
                                // DeleteReferences (IsForward, DeleteBidirectional). Here that
                                // means the forward reference is removed without its inverse.
                                DataStore.RemoveReference(new NodeId(NodeIds.ObjectsFolder), (NodeId)r.TargetId, (ReferenceTypeIds)(uint)r.ReferenceTypeId.Numeric, true, false);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LogException("Couldn't clean up dead objects", e, EventLogEntryType.Error);
                }

                try
                {

                    // Each pass blocks in ConnectToClient. On success the connection is registered
                    // and subscribed to ClientExit before its thread starts, so even an immediate
                    // disconnect reaches client_ClientExit. A false return ends the loop and
                    // destroys the listener.
                    while (true)
                    {

                        ClientConnection c = null;
                        OpcSession session = new OpcSession();
                        // ProcessClient sizes its receive buffer from RecieveBufferSize, so every
                        // connection reads frames of up to 65535 bytes.
                        session.RecieveBufferSize = 65535;
                        session.TransmitBufferSize = 65535;

                        if (OpcBaseProtocol.ConnectToClient(m_listener, ref session, m_connectBuffer))
                        {
                            // Post-increment: the connection takes the current counter value.
                            // Example: with m_lastClientId at 3, this client gets 3 and the next
                            // one gets 4.
                            c = new ClientConnection(session, this, (m_lastClientId++));
                            m_clients.TryAdd(c, c);
                            c.ClientExit += new EventHandler(client_ClientExit);
                            c.StartProcessing();
                            continue;
                        }
                        break;
                    }
                    Log.TraceEvent(TraceEventType.Warning, 0, "Server socket closing down");
                    OpcBaseProtocol.DestroyListener(m_listener);
                    return;
                }
                catch (ThreadAbortException)
                {
                    // do nothing
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    // An interrupted accept ends the method quietly. Other socket errors are
                    // traced as warnings before the method returns.
                    if (e.SocketErrorCode == System.Net.Sockets.SocketError.Interrupted)
                        return;
                    Log.TraceEvent(TraceEventType.Warning, 0, "Socket accept going down: " + e.SocketErrorCode.ToString());
                }
                catch (Exception e)
                {
                    LogException("Error during server loop", e, EventLogEntryType.Error);
                }

            }

            /// <summary>
            /// Runs on whichever thread raised ClientExit: the receive thread when its loop ends,
            /// or a worker thread after ProcessMessage returned false. It removes the connection
            /// and releases its subscriptions and data-store session, both keyed by SessionId.
            /// Errors are only logged.
            /// </summary>
            private void client_ClientExit(object sender, EventArgs e)
            {
                ClientConnection connection = sender as ClientConnection;
                if (connection == null)
                    return;
                try
                {
                    m_clients.TryRemove(connection, out connection);
                    m_subscriptionManager.ClearSubscriptions(connection.SessionId);
                    m_DataStore.CloseClientSession(connection.SessionId);
                }
                catch (Exception ex)
                {
                    LogException("Error during client exit", ex, EventLogEntryType.Error);
                }
            }


            /// <summary>
            /// Shuts down in this order: subscription manager, then each connection (disconnect,
            /// then a bounded wait for its thread), then the data store, then the listener. The
            /// store and listener steps each catch and log their own errors, so one failure does
            /// not skip the other.
            /// </summary>
            public void Dispose()
            {
                Log.TraceEvent(TraceEventType.Start, 0, "Dispose");
                if (m_subscriptionManager != null)
                    m_subscriptionManager.Dispose();
                if (m_clients != null)
                {
                    // ConcurrentDictionary.Values returns a snapshot, so removing entries inside
                    // the loop does not disturb the enumeration. TryRemove decides who disposes: a
                    // connection already removed by client_ClientExit is skipped here.
                    foreach (ClientConnection session in m_clients.Values)
                    {
                        ClientConnection ignore;
                        if (m_clients.TryRemove(session, out ignore))
                            session.Dispose();
                    }
                }

                try
                {
                    m_DataStore.Dispose();
                }
                catch (Exception e)
                {
                    LogException("Error during datastore dispose", e, EventLogEntryType.Error);
                }

                try
                {
                    OpcBaseProtocol.DestroyListener(m_listener);
                }
                catch (Exception e)
                {
                    LogException("Error during DestroyListener", e, EventLogEntryType.Error);
                }
            }
            #endregion Public Methods



        #endregion TCP Server

        #region Client Connection

        /// <summary>
        /// ClientConnection 
        /// </summary>
        internal class ClientConnection : IDisposable
        {
            /// <summary>
            /// Raised when the receive loop ends or when a worker reports that the connection must
            /// close. The sender is this connection and the event arguments are null.
            /// </summary>
            public event EventHandler ClientExit;


            /// <summary>
            /// Only stores state; no thread runs until StartProcessing. The session id is a numeric
            /// NodeId built from the connection number. BuildOpenResponseMessage reuses that number
            /// as the channel id.
            /// </summary>
            public ClientConnection(OpcSession session, OpcTcpServer parent, uint clientId)
            {
                m_tcpSession = session;
                m_parent = parent;
                m_sessionId = new NodeId(clientId, 1);
            }

            internal NodeId SessionId
            {
                get
                {
                    return m_sessionId;
                }
            }

            /// <summary>
            /// Disconnects the session, then waits at most 10 seconds for the receive thread. If
            /// the thread has not finished by then, Dispose returns anyway and drops the thread
            /// reference.
            /// </summary>
            public void Dispose()
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "Dispose");
                try
                {
                    OpcBaseProtocol.Disconnect(m_tcpSession);
                    if (m_processthread != null)
                        m_processthread.Join(10000);
                    m_processthread = null;
                }
                catch (Exception e)
                {
                    OpcTcpServer.LogException("Error during client dispose", e, EventLogEntryType.Error);
                }
            }

            #region Message loops

            /// <summary>
            /// Starts the receive loop on a dedicated background thread, which does not keep the
            /// process alive at exit. It is meant to be called once, right after the server has
            /// subscribed to ClientExit.
            /// </summary>
            public void StartProcessing()
            {
                m_processthread = new Thread(this.ProcessClient);
                m_processthread.Name = "Client";
                m_processthread.IsBackground = true;
                m_processthread.Start();
            }


            /// <summary>
            /// Receive loop for one connection. The variable shutdown is true while the connection
            /// should stay open: a false return from ReceiveMessage or TransmitMessage, a Close or
            /// Error frame, or any exception ends the loop. The single receive buffer is reused for
            /// every frame. After the loop the session is disconnected and ClientExit is raised.
            /// </summary>
            private void ProcessClient()
            {
                bool shutdown = true;
                byte[] receiveBuffer = new byte[m_tcpSession.RecieveBufferSize];
                while (shutdown)
                {
                    try
                    {

                        OpcBaseProtocol.Message message = default(OpcBaseProtocol.Message);
                        shutdown = OpcBaseProtocol.ReceiveMessage(m_tcpSession, ref message, receiveBuffer, 0, -1);
                        if (shutdown)
                        {

                            switch (message.Type)
                            {
                                // An abort frame discards any partial chunks collected so far, so
                                // they are not joined to a later message.
                                case OpcBaseProtocol.MessageType.Abort:
                                    {
                                        OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, "AbortMessage");
                                        m_broken_messages.Clear();
                                        break;
                                    }

                                case OpcBaseProtocol.MessageType.BrokenMessage:
                                    {
                                        OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, "BrokenMessage");
                                        // Stores a clone of the partial chunk, because the message
                                        // variable is replaced on the next pass through the loop.
                                        m_broken_messages.AddLast((OpcBaseProtocol.Message)message.Clone());
                                        break;

                                    }

                                // The type id and the CloseSecureChannelRequest body are decoded
                                // only to step past them. No reply is sent, and the loop ends.
                                case OpcBaseProtocol.MessageType.Close:
                                    {
                                        OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, "CloseMessage");
                                        int offset = message.Offset;
                                        Serialize.DecodeNodeId(message.SerializedData, ref offset);
                                        Serialize.DecodeCloseSecureChannelRequest(message.SerializedData, ref offset);
                                        shutdown = false;
                                        break;
                                    }

                                case OpcBaseProtocol.MessageType.Error:
                                    {
                                        OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, "ErrorMessage");
                                        shutdown = false;
                                        break;
                                    }

                                // Open is handled inline on this thread rather than queued. The
                                // nonce, channel id and security mode are therefore set before any
                                // later request on the connection is read.
                                case OpcBaseProtocol.MessageType.Open:
                                    {
                                        OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, "OpenMessage");

                                        OpenSecureChannelRequest request = ProcessOpenRequestMessage(message.SerializedData, message.Offset);
                                        message = BuildOpenResponseMessage(request, message.RequestId, m_tcpSession);
                                        // If the Open response cannot be sent, the receive loop
                                        // ends.
                                        shutdown = OpcBaseProtocol.TransmitMessage(m_tcpSession, message);
                                        break;
                                    }

                                default:
                                    {
                                        // All other frames are joined with pending chunks and
                                        // handed to a pool thread as a clone. Requests from one
                                        // connection can therefore run concurrently and complete
                                        // out of order; each reply is matched to its request by
                                        // RequestId. If queuing fails, the request is dropped
                                        // after logging and no reply is sent.
                                        message = ConcatBrokenMessages(message);
                                        if (!AbortableThreadPool.QueueUserWorkItem(WorkThread, message.Clone()))
                                        {
                                            OpcTcpServer.Log.TraceEvent(TraceEventType.Error, 0, "Couldn't spawn worker item");
                                        }
                                        break;
                                    }

                            }


                        }

                    }

                    catch (ThreadAbortException)
                    {
                        // Thread abort leaves the loop without logging but still runs the
                        // disconnect and ClientExit below.
                        break;
                    }
                    catch (Exception e)
                    {
                        OpcTcpServer.LogException("Error during client processing", e, EventLogEntryType.Error);
                        break;
                    }
                }
                OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, "Exiting recieve loop");
                // Disconnecting before raising ClientExit means the server's cleanup runs on a
                // connection that is already closed.
                OpcBaseProtocol.Disconnect(m_tcpSession);
                if (ClientExit != null)
                    ClientExit(this, null);

            }


            /// <summary>
            /// Joins the stored partial chunks and the final chunk into one message, in arrival
            /// order. Example: chunks of 8000 and 8000 bytes plus a final 3000 give a 19000-byte
            /// buffer. The parts are copied at offsets 0, 8000 and 16000. With no stored chunks the
            /// final message is returned unchanged.
            /// </summary>
            private OpcBaseProtocol.Message ConcatBrokenMessages(OpcBaseProtocol.Message final_message)
            {
                // Nothing to merge, just return final_message
                if (m_broken_messages.Count == 0)
                    return final_message;

                int buffer_size = 0;

                // add size of broken messages;
                foreach (OpcBaseProtocol.Message message in m_broken_messages)
                    buffer_size += message.Length;

                // add size of final part
                buffer_size += final_message.Length;

                System.Diagnostics.Trace.WriteLine("BrokenMessage full size " + buffer_size, null);


                OpcBaseProtocol.Message message2 = default(OpcBaseProtocol.Message);

                // Copy header
                message2.Type = final_message.Type;
                // The header fields come from the final chunk. Offset keeps its default of 0
                // because the merged bytes start at index 0 of the new buffer.
                message2.RequestId = final_message.RequestId;
                message2.SequenceNumber = final_message.SequenceNumber;
                message2.Length = buffer_size;
                message2.SerializedData = new Byte[message2.Length];

                int start_pos = 0;

                // add broken messages;
                foreach (OpcBaseProtocol.Message message in m_broken_messages)
                {
                    Array.Copy(message.SerializedData, message.Offset, message2.SerializedData, start_pos, message.Length);
                    start_pos += message.Length;
                }

                // Copy rest of message
                Array.Copy(final_message.SerializedData, final_message.Offset, message2.SerializedData, start_pos, final_message.Length);
                start_pos += final_message.Length;

                // Clears the stored chunks so the next message starts fresh. Only the receive
                // thread touches this list.
                m_broken_messages.Clear();

                return message2;
            }

            /// <param name="state">The state.</param>
            private void WorkThread(Object state)
            {
                // Runs on an AbortableThreadPool thread with a cloned message. A false result
                // means the connection must end, so this worker disconnects and raises ClientExit
                // itself, independently of the receive thread.
                if (ProcessMessage((OpcBaseProtocol.Message)state) == false)
                {
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, "ProcessMessage requests shutdown");
                    OpcBaseProtocol.Disconnect(m_tcpSession);
                    if (ClientExit != null)
                        ClientExit(this, null);
                }
            }



            /// <param name="message">The message.</param>
            private bool ProcessMessage(OpcBaseProtocol.Message message)
            {
                // decode the request.

                object request;

                // Returns whether the connection should stay open. Steps: decode the body by its
                // leading type id, require an IOpcRequest, run ProcessRequest, then transmit the
                // response. Decode, request-type and unexpected handler failures send a transport
                // error instead. An OpcException becomes a ServiceFault response. Every path
                // returns the result of its transmit call.
                try
                {
                    int offset = message.Offset;
                    // The leading NodeId is the binary encoding id of the body, and Decode uses it
                    // to choose which type to read.
                    NodeId typeId = Serialize.DecodeNodeId(message.SerializedData, ref offset);

                    request = Serialize.Decode((NodeIds)typeId.Numeric, message.SerializedData, ref offset);
                }
                catch (Exception e)
                {
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, "Couldn't decode message: " + e.Message);
                    return OpcBaseProtocol.TransmitError(m_tcpSession, (uint)StatusCodes.BadDecodingError, "Couldn't decode message");
                }

                // used to send returned message.
                IOpcObject response = null;

                // check that the request is valid.

                if (!(request is IOpcRequest))
                {
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, "Recieved object wasn't request");

                    // A decoded body that is not a request gets BadInvalidArgument, and no handler
                    // runs.
                    return OpcBaseProtocol.TransmitError(m_tcpSession, (uint)StatusCodes.BadInvalidArgument, "Received object wasn't request");
                }

                // Records the client's handle on this copy of the message.
                message.RequestHandle = ((IOpcRequest)request).RequestHeader.RequestHandle;

                // invoke service.
                response = null;

                try
                {
                    ((IOpcRequest)request).RequestId = message.RequestId;

                    // RequestId is set before ProcessRequest because CallAsyncThread and
                    // PublishAsyncThread read request.RequestId to address their delayed replies.
                    response = ProcessRequest((IOpcRequest)request);
                }
                catch (OpcException e)
                {
                    // Service-level failures become a ServiceFault that echoes the request handle
                    // and carries the exception's status and message. The connection stays open if
                    // the fault is sent.
                    ServiceFault fault = new ServiceFault();
                    fault.ResponseHeader = CreateHeader(((IOpcRequest)request).RequestHeader.RequestHandle);
                    SetDiagnostic(fault, e);


                    OpcTcpServer.LogException("Error in ProcessRequest: (Opc error: " + e.Status + ")", e, EventLogEntryType.Error);

                    response = fault;
                }
                catch (Exception e)
                {
                    OpcTcpServer.LogException("Error in ProcessRequest", e, EventLogEntryType.Error);

                    // Any other exception is reported as a transport error with BadEncodingError
                    // and the exception text, not as a ServiceFault.
                    return OpcBaseProtocol.TransmitError(m_tcpSession, (uint)StatusCodes.BadEncodingError, e.Message);
                }


                // The reply will come from another thread, so nothing is sent now and the
                // connection stays open.
                if (response as OpcTcpServer.DontSendResponseNow != null)
                    return true;

                try
                {
                    return OpcBaseProtocol.TransmitMessage(m_tcpSession, response, message.RequestId);
                }
                catch (InvalidDataException e)
                {
                    OpcTcpServer.LogException("Error in encode reply", e, EventLogEntryType.Error);

                    // An encoding failure while building the reply is reported as a transport
                    // error instead.
                    return OpcBaseProtocol.TransmitError(m_tcpSession, (uint)StatusCodes.BadEncodingError, e.Message);
                }



            }        


            #endregion Message loops, helpers

            #region Handlers

            /// <param name="requestId">The request id.</param>
            private ResponseHeader CreateHeader(uint requestId)
            {
                // Despite the parameter name, every caller passes the client's RequestHandle,
                // which is echoed back so the client can match the response. ServiceResult starts
                // at Good; some handlers overwrite it afterwards.
                return new ResponseHeader()
                {
                    Timestamp = DateTime.UtcNow,
                    ServiceResult = StatusCodes.Good,
                    RequestHandle = requestId
                };
            }

            /// <summary>
            /// Returns null once m_loggedinUser is set and a BadUserAccessDenied fault otherwise.
            /// Only a successful ActivateSession sets that field, and nothing in this class,
            /// including CloseSession, clears it. After one good activation every later request on
            /// the connection passes.
            /// </summary>
            private ServiceFault ValidateSessionLogin(uint requestId)
            {
                // return null, since we don't need to let user login each time
                if (m_loggedinUser != null)
                    return null;

                ServiceFault fault = new ServiceFault();
                fault.ResponseHeader = CreateHeader(requestId);
                SetDiagnostic(fault, new OpcException("Session not activated", StatusCodes.BadUserAccessDenied));
                return fault;
            }


            /// <summary>
            /// Dispatches by exact runtime type, so a subclass of a request type matches none of
            /// the checks. The login result is computed first. FindServers, GetEndpoints,
            /// CreateSession, ActivateSession, RegisterServer, TestStack and TestStackEx ignore it.
            /// Every other service returns the login fault, without running, until the session is
            /// activated.
            /// </summary>
            private IOpcResponse ProcessRequest(IOpcRequest opc_obj)
            {
                // check that session has been validated.
                IOpcResponse response = null;
                response = ValidateSessionLogin(opc_obj.RequestHeader.RequestHandle);

                // browse for servers
                if (opc_obj.GetType() == typeof(FindServersRequest))
                {
                    response = FindServers((FindServersRequest)opc_obj);
                    return response;
                }

                // browse for endpoints policies
                if (opc_obj.GetType() == typeof(GetEndpointsRequest))
                {
                    response = GetEndpoints((GetEndpointsRequest)opc_obj);
                    return response;
                }

                // create a session.
                if (opc_obj.GetType() == typeof(CreateSessionRequest))
                {
                    // CreateSession and ActivateSession run without a prior login because they are
                    // the steps that establish one.
                    response = CreateSession((CreateSessionRequest)opc_obj);
                    return response;
                }

                // activate a session.
                if (opc_obj.GetType() == typeof(ActivateSessionRequest))
                {
                    response = ActivateSession((ActivateSessionRequest)opc_obj);
                    return response;
                }

                // reading node attributes
                if (opc_obj.GetType() == typeof(ReadRequest))
                {
                    // From here on, each handler runs only when the login check above returned
                    // null; otherwise the login fault is the response.
                    if (response == null)
                        response = Read((ReadRequest)opc_obj);
                    return response;
                }

                // browse for nodes
                if (opc_obj.GetType() == typeof(BrowseRequest))
                {
                    if (response == null)
                        response = Browse((BrowseRequest)opc_obj);
                    return response;
                }

                // writing node attributes
                if (opc_obj.GetType() == typeof(WriteRequest))
                {
                    if (response == null)
                        response = Write((WriteRequest)opc_obj);
                    return response;
                }

                // close a session.
                if (opc_obj.GetType() == typeof(CloseSessionRequest))
                {
                    if (response == null)
                        response = CloseSession((CloseSessionRequest)opc_obj);
                    return response;
                }

                // browse for nodes
                if (opc_obj.GetType() == typeof(BrowseNextRequest))
                {
                    if (response == null)
                        response = BrowseNext((BrowseNextRequest)opc_obj);
                    return response;
                }

                // create subscription
                if (opc_obj.GetType() == typeof(CreateSubscriptionRequest))
                {
                    if (response == null)
                        response = CreateSubscription((CreateSubscriptionRequest)opc_obj);
                    return response;
                }

                // publish subscription
                if (opc_obj.GetType() == typeof(PublishRequest))
                {
                    // Publish may return DontSendResponseNow when no notification is ready. A pool
                    // thread then sends the reply later.
                    if (response == null)
                        response = Publish((PublishRequest)opc_obj);
                    return response;
                }

                // create monitored items
                if (opc_obj.GetType() == typeof(CreateMonitoredItemsRequest))
                {
                    if (response == null)
                        response = CreateMonitoredItems((CreateMonitoredItemsRequest)opc_obj);
                    return response;
                }

                // cancel
                if (opc_obj.GetType() == typeof(CancelRequest))
                {
                    if (response == null)
                        response = Cancel((CancelRequest)opc_obj);
                    return response;
                }

                // delete monitored items
                if (opc_obj.GetType() == typeof(DeleteMonitoredItemsRequest))
                {
                    if (response == null)
                        response = DeleteMonitoredItems((DeleteMonitoredItemsRequest)opc_obj);
                    return response;
                }

                // Delete nodes
                if (opc_obj.GetType() == typeof(DeleteNodesRequest))
                {
                    if (response == null)
                        response = DeleteNodes((DeleteNodesRequest)opc_obj);
                    return response;
                }

                // delete references
                if (opc_obj.GetType() == typeof(DeleteReferencesRequest))
                {
                    if (response == null)
                        response = DeleteReferences((DeleteReferencesRequest)opc_obj);
                    return response;
                }

                // add references
                if (opc_obj.GetType() == typeof(AddReferencesRequest))
                {
                    if (response == null)
                        response = AddReferences((AddReferencesRequest)opc_obj);
                    return response;
                }

                // delete subscriptions
                if (opc_obj.GetType() == typeof(DeleteSubscriptionsRequest))
                {
                    if (response == null)
                        response = DeleteSubscriptions((DeleteSubscriptionsRequest)opc_obj);
                    return response;
                }

                // register nodes
                if (opc_obj.GetType() == typeof(RegisterNodesRequest))
                {
                    if (response == null)
                        response = RegisterNodes((RegisterNodesRequest)opc_obj);
                    return response;
                }

                // unregister nodes
                if (opc_obj.GetType() == typeof(UnregisterNodesRequest))
                {
                    if (response == null)
                        response = UnregisterNodes((UnregisterNodesRequest)opc_obj);
                    return response;
                }

                // republish subscription
                if (opc_obj.GetType() == typeof(RepublishRequest))
                {
                    if (response == null)
                        response = Republish((RepublishRequest)opc_obj);
                    return response;
                }

                // transfersubscriptions
                if (opc_obj.GetType() == typeof(TransferSubscriptionsRequest))
                {
                    if (response == null)
                        response = TransferSubscriptions((TransferSubscriptionsRequest)opc_obj);
                    return response;
                }

                // TranslateBrowsePathsToNodeIdsRequest
                if (opc_obj.GetType() == typeof(TranslateBrowsePathsToNodeIdsRequest))
                {
                    if (response == null)
                        response = TranslateBrowsePathsToNodeIds((TranslateBrowsePathsToNodeIdsRequest)opc_obj);
                    return response;
                }

                // AddNodes
                if (opc_obj.GetType() == typeof(AddNodesRequest))
                {
                    if (response == null)
                        response = AddNodes((AddNodesRequest)opc_obj);
                    return response;
                }

                // call
                if (opc_obj.GetType() == typeof(CallRequest))
                {
                    if (response == null)
                        response = CallAsync((CallRequest)opc_obj);
                    return response;
                }




                // registerserver
                if (opc_obj.GetType() == typeof(RegisterServerRequest))
                {
                    // RegisterServer, like the discovery services, is answered without a login.
                    response = RegisterServer((RegisterServerRequest)opc_obj);
                    return response;
                }




                // modify monitored items
                if (opc_obj.GetType() == typeof(ModifyMonitoredItemsRequest))
                {
                    if (response == null)
                        response = ModifyMonitoredItems((ModifyMonitoredItemsRequest)opc_obj);
                    return response;
                }

                // modify subscriptions
                if (opc_obj.GetType() == typeof(ModifySubscriptionRequest))
                {
                    if (response == null)
                        response = ModifySubscription((ModifySubscriptionRequest)opc_obj);
                    return response;
                }
                // setpublishingmode
                if (opc_obj.GetType() == typeof(SetPublishingModeRequest))
                {
                    if (response == null)
                        response = SetPublishingMode((SetPublishingModeRequest)opc_obj);
                    return response;
                }

                // setmonitoringmode
                if (opc_obj.GetType() == typeof(SetMonitoringModeRequest))
                {
                    if (response == null)
                        response = SetMonitoringMode((SetMonitoringModeRequest)opc_obj);
                    return response;
                }

                // HistoryReadRequest
                if (opc_obj.GetType() == typeof(HistoryReadRequest))
                {
                    if (response == null)
                        response = HistoryRead((HistoryReadRequest)opc_obj);
                    return response;
                }
                if (opc_obj.GetType() == typeof(TestStackRequest))
                {
                    // The test services echo their input and need no login.
                    response = TestStack((TestStackRequest)opc_obj);
                    return response;
                }

                if (opc_obj.GetType() == typeof(TestStackExRequest))
                {
                    response = TestStackEx((TestStackExRequest)opc_obj);
                    return response;
                }

                // HistoryUpdateRequest
                if (opc_obj.GetType() == typeof(HistoryUpdateRequest))
                {
                    if (response == null)
                        response = HistoryUpdate((HistoryUpdateRequest)opc_obj);
                    return response;
                }

                // QueryFirstRequest
                if (opc_obj.GetType() == typeof(QueryFirstRequest))
                {
                    if (response == null)
                        response = QueryFirst((QueryFirstRequest)opc_obj);
                    return response;
                }

                // QueryNextRequest
                if (opc_obj.GetType() == typeof(QueryNextRequest))
                {
                    if (response == null)
                        response = QueryNext((QueryNextRequest)opc_obj);
                    return response;
                }

                // SetTriggeringRequest
                if (opc_obj.GetType() == typeof(SetTriggeringRequest))
                {
                    if (response == null)
                        response = SetTriggering((SetTriggeringRequest)opc_obj);
                    return response;
                }

                // An unknown type becomes an OpcException. ProcessMessage turns it into a
                // ServiceFault carrying BadNotImplemented.
                throw new OpcException("Message type: " + opc_obj.GetType().Name + ", not implemented", StatusCodes.BadNotImplemented);
            }


            /// <summary>
            /// Fills the response header's diagnostics from an exception and its inner chain.
            /// Example: outer OpcException "A" wrapping a plain "B". The first pass creates the
            /// info with AdditionalInfo "A" and sets ServiceResult to A's status. The recursive
            /// pass moves a clone of that info into InnerDiagnosticInfo, records A's status as
            /// InnerStatusCode, and sets AdditionalInfo "B" and ServiceResult BadInternalError. The
            /// header therefore shows the innermost exception.
            /// </summary>
            private static void SetDiagnostic(IOpcResponse response, Exception ex)
            {
                if (response.ResponseHeader.ServiceDiagnostics == null)
                {
                    response.ResponseHeader.ServiceDiagnostics = new DiagnosticInfo();
                }
                else
                {
                    // With existing diagnostics, the previous info is nested as a clone and the
                    // outer flags are cleared. Only fields set again below then count as
                    // specified.
                    response.ResponseHeader.ServiceDiagnostics.InnerDiagnosticInfoSpecified = true;
                    response.ResponseHeader.ServiceDiagnostics.InnerDiagnosticInfo = (DiagnosticInfo)response.ResponseHeader.ServiceDiagnostics.Clone();
                    response.ResponseHeader.ServiceDiagnostics.AdditionalInfoSpecified = false;
                    response.ResponseHeader.ServiceDiagnostics.InnerStatusCodeSpecified = false;
                    response.ResponseHeader.ServiceDiagnostics.LocaleSpecified = false;
                    response.ResponseHeader.ServiceDiagnostics.LocalizedTextSpecified = false;
                    response.ResponseHeader.ServiceDiagnostics.NamespaceUriSpecified = false;
                    response.ResponseHeader.ServiceDiagnostics.SymbolicIdSpecified = false;

                    // Keeps the earlier non-Good result as the inner status before ServiceResult
                    // is overwritten below.
                    if (response.ResponseHeader.ServiceResult != StatusCodes.Good)
                    {
                        response.ResponseHeader.ServiceDiagnostics.InnerStatusCode = response.ResponseHeader.ServiceResult;
                        response.ResponseHeader.ServiceDiagnostics.InnerStatusCodeSpecified = true;
                    }
                }

                response.ResponseHeader.ServiceDiagnostics.AdditionalInfo = ex.Message;
                response.ResponseHeader.ServiceDiagnostics.AdditionalInfoSpecified = true;


                // Only an OpcException contributes its own status; any other exception yields
                // BadInternalError.
                if (ex is OpcException)
                    response.ResponseHeader.ServiceResult = ((OpcException)ex).Status;
                else
                    response.ResponseHeader.ServiceResult = StatusCodes.BadInternalError;

                // Recursing on the inner exception nests one more level for each exception in the
                // chain.
                if (ex.InnerException != null)
                    SetDiagnostic(response, ex.InnerException);


            }



            /// <summary>
            /// Returns only a header with Good. The triggering links are not applied anywhere.
            /// </summary>
            private SetTriggeringResponse SetTriggering(SetTriggeringRequest setTriggeringRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "SetTriggering");

                return new SetTriggeringResponse() { ResponseHeader = CreateHeader(setTriggeringRequest.RequestHeader.RequestHandle) };
            }


            /// <summary>
            /// Returns only a header with Good; no query results are produced.
            /// </summary>
            private QueryNextResponse QueryNext(QueryNextRequest queryNextRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "QueryNext");

                return new QueryNextResponse() { ResponseHeader = CreateHeader(queryNextRequest.RequestHeader.RequestHandle) };
            }


            /// <summary>
            /// Returns only a header with Good; no query results are produced.
            /// </summary>
            private QueryFirstResponse QueryFirst(QueryFirstRequest queryFirstRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "QueryFirst");

                return new QueryFirstResponse() { ResponseHeader = CreateHeader(queryFirstRequest.RequestHeader.RequestHandle) };
            }

            /// <summary>
            /// An empty HistoryUpdateDetails array yields an empty Results array. Any detail ends
            /// the request with a BadNotImplemented exception, which ProcessMessage turns into a
            /// ServiceFault.
            /// </summary>
            private HistoryUpdateResponse HistoryUpdate(HistoryUpdateRequest historyUpdateRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "HistoryUpdate");

                HistoryUpdateResponse response = new HistoryUpdateResponse();
                response.ResponseHeader = CreateHeader(historyUpdateRequest.RequestHeader.RequestHandle);

                List<HistoryUpdateResult> result_list = new List<HistoryUpdateResult>();

                foreach (ExtensionObject detail in historyUpdateRequest.HistoryUpdateDetails)
                {
                    HistoryUpdateResult result = new HistoryUpdateResult();

                    IOpcObject update = (IOpcObject)detail.GetObject();

                    result.StatusCode = StatusCodes.Good;

                    throw new OpcException("Not implementet yet", StatusCodes.BadNotImplemented);
                }
                response.Results = result_list.ToArray();

                return response;
            }

            /// <summary>
            /// Echoes Input back as Output unchanged.
            /// </summary>
            private TestStackExResponse TestStackEx(TestStackExRequest testStackRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "TestStackEx");

                return new TestStackExResponse() { ResponseHeader = CreateHeader(testStackRequest.RequestHeader.RequestHandle), Output = testStackRequest.Input };
            }

            /// <summary>
            /// Echoes Input back as Output unchanged.
            /// </summary>
            private TestStackResponse TestStack(TestStackRequest testStackRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "TestStack");

                return new TestStackResponse() { ResponseHeader = CreateHeader(testStackRequest.RequestHeader.RequestHandle), Output = testStackRequest.Input };
            }

            /// <summary>
            /// The same HistoryReadDetails are checked again for every node. The four listed detail
            /// types end the request with BadNotImplemented. With no details, or a detail of any
            /// other type, each node gets a Good result with an empty value list and no
            /// continuation point.
            /// </summary>
            private HistoryReadResponse HistoryRead(HistoryReadRequest historyReadRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "HistoryRead");

                try
                {
                    HistoryReadResponse response = new HistoryReadResponse();
                    response.ResponseHeader = CreateHeader(historyReadRequest.RequestHeader.RequestHandle);

                    List<HistoryReadResult> result_list = new List<HistoryReadResult>();

                    List<DataValue> data_list = new List<DataValue>();

                    foreach (HistoryReadValueId node in historyReadRequest.NodesToRead)
                    {
                        if (historyReadRequest.HistoryReadDetails != null && historyReadRequest.HistoryReadDetails.GetObject() != null)
                        {
                            IOpcObject detail = (IOpcObject)historyReadRequest.HistoryReadDetails.GetObject();

                            if (detail is ReadAtTimeDetails)
                                throw new OpcException("Not implementet yet", StatusCodes.BadNotImplemented);
                            if (detail is ReadProcessedDetails)
                                throw new OpcException("Not implementet yet", StatusCodes.BadNotImplemented);
                            if (detail is ReadRawModifiedDetails)
                                throw new OpcException("Not implementet yet", StatusCodes.BadNotImplemented);
                            if (detail is ReadEventDetails)
                                throw new OpcException("Not implementet yet", StatusCodes.BadNotImplemented);
                        }

                        HistoryReadResult result = new HistoryReadResult();
                        result.ContinuationPoint = null;
                        // The data list stays empty, so the wrapped array has zero elements.
                        result.HistoryData = new ExtensionObject(new Variant(data_list.ToArray()));
                        result.StatusCode = StatusCodes.Good;

                        result_list.Add(result);
                    }

                    response.Results = result_list.ToArray();

                    return response;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Reports Good for each monitored item id without consulting the subscription manager.
            /// An empty id list yields empty Results.
            /// </summary>
            private SetMonitoringModeResponse SetMonitoringMode(SetMonitoringModeRequest setMonitoringModeRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "SetMonitoringMode");

                SetMonitoringModeResponse response = new SetMonitoringModeResponse();
                response.ResponseHeader = CreateHeader(setMonitoringModeRequest.RequestHeader.RequestHandle);

                List<StatusCodes> response_results = new List<StatusCodes>();

                foreach (uint id in setMonitoringModeRequest.MonitoredItemIds)
                    response_results.Add(StatusCodes.Good);

                response.Results = response_results.ToArray();

                return response; ;
            }

            /// <summary>
            /// Reports Good for each subscription id without consulting the subscription manager.
            /// An empty id list yields empty Results.
            /// </summary>
            private SetPublishingModeResponse SetPublishingMode(SetPublishingModeRequest setPublishingModeRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "SetPublishingMode");

                SetPublishingModeResponse response = new SetPublishingModeResponse();
                response.ResponseHeader = CreateHeader(setPublishingModeRequest.RequestHeader.RequestHandle);

                List<StatusCodes> response_results = new List<StatusCodes>();

                foreach (uint id in setPublishingModeRequest.SubscriptionIds)
                    response_results.Add(StatusCodes.Good);

                response.Results = response_results.ToArray();

                return response; ;
            }

            /// <summary>
            /// The ownership check runs against this session's id, so a subscription created by
            /// another connection is rejected with BadSubscriptionIdInvalid. The manager then
            /// applies the change and reports the revised lifetime, interval and keep-alive values,
            /// which are returned as-is.
            /// </summary>
            private ModifySubscriptionResponse ModifySubscription(ModifySubscriptionRequest modifySubscriptionRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "ModifySubscription");

                if (!m_parent.m_subscriptionManager.ContainsSubscription(m_sessionId, modifySubscriptionRequest.SubscriptionId))
                    throw new OpcException("No such subscription", StatusCodes.BadSubscriptionIdInvalid);

                uint revisedLifetimeCount;
                double revisedPublishingInterval;
                uint revisedMaxKeepAliveCount;

                m_parent.m_subscriptionManager.ModifySubscription(m_sessionId, modifySubscriptionRequest.SubscriptionId, modifySubscriptionRequest, out revisedLifetimeCount, out revisedPublishingInterval, out revisedMaxKeepAliveCount);

                return new ModifySubscriptionResponse() { ResponseHeader = CreateHeader(modifySubscriptionRequest.RequestHeader.RequestHandle), RevisedLifetimeCount = revisedLifetimeCount, RevisedPublishingInterval = revisedPublishingInterval, RevisedMaxKeepAliveCount = revisedMaxKeepAliveCount };

            }

            /// <summary>
            /// After the subscription check, each item is modified in request order. Results has
            /// the same length and order as ItemsToModify. When ItemsToModify is null, Results is
            /// left unset.
            /// </summary>
            private ModifyMonitoredItemsResponse ModifyMonitoredItems(ModifyMonitoredItemsRequest modifyMonitoredItemsRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "ModifyMonitoredItems");

                if (!m_parent.m_subscriptionManager.ContainsSubscription(m_sessionId, modifyMonitoredItemsRequest.SubscriptionId))
                    throw new OpcException("No such subscription", StatusCodes.BadSubscriptionIdInvalid);


                ModifyMonitoredItemsResponse response = new ModifyMonitoredItemsResponse();
                response.ResponseHeader = CreateHeader(modifyMonitoredItemsRequest.RequestHeader.RequestHandle);
                if (modifyMonitoredItemsRequest.ItemsToModify != null)
                {
                    response.Results = new MonitoredItemModifyResult[modifyMonitoredItemsRequest.ItemsToModify.Length];
                    for (int i = 0; i < response.Results.Length; i++)
                    {
                        MonitoredItemModifyRequest request = modifyMonitoredItemsRequest.ItemsToModify[i];
                        MonitoredItemModifyResult result = m_parent.m_subscriptionManager.ModifyMonitoredItem(m_sessionId, modifyMonitoredItemsRequest.SubscriptionId, request.MonitoredItemId, request.RequestedParameters);
                        // A null result from the manager is reported as BadMonitoredItemIdInvalid
                        // for that item only.
                        if (result == null)
                        {
                            result = new MonitoredItemModifyResult();
                            result.StatusCode = StatusCodes.BadMonitoredItemIdInvalid;
                        }

                        response.Results[i] = result;
                    }
                }

                return response;
            }

            /// <summary>
            /// Stores the registration as a variable node under Server that FindServers can later
            /// list. The first registration creates the node; later ones refresh its value and
            /// timestamp.
            /// </summary>
            private RegisterServerResponse RegisterServer(RegisterServerRequest registerServerRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "RegisterServer");

                RegisterServerResponse response = new RegisterServerResponse();
                response.ResponseHeader = CreateHeader(registerServerRequest.RequestHeader.RequestHandle);

                // The node id is a string id in namespace 1 made from the server URI. Example:
                // ServerUri "abc" gives "ns=1;s=abc", so registering the same URI again finds the
                // same node.
                NodeId registered_node = NodeId.Parse("ns=" + 1 + ";s=" + registerServerRequest.Server.ServerUri);


                VariableNode node = (VariableNode)m_parent.DataStore.RetrieveNode(registered_node);
                if (node == null)
                {
                    node = new VariableNode();
                    node.NodeId = registered_node;
                    node.BrowseName = (QualifiedName)"RegisteredServer";
                    node.DisplayName = (LocalizedText)"RegisteredServer";
                    node.NodeClass = NodeClass.Variable;
                    node.DataType = new NodeId(NodeIds.RegisteredServer);
                    // Both timestamps are the current UTC time. FindServers measures its
                    // ten-minute freshness window from the ServerTimestamp.
                    DataValue value = new DataValue(new Variant(new ExtensionObject(registerServerRequest.Server)), DateTime.UtcNow, DateTime.UtcNow, StatusCodes.Good);
                    node.Value = new Variant(value);
                    node.References = new List<ReferenceNode>(2) {
                            new ReferenceNode(ReferenceTypeIds.HasModelParent, new NodeId(NodeIds.Server), true),
                            new ReferenceNode(ReferenceTypeIds.HasTypeDefinition, new NodeId(VariableTypeIds.BaseVariableType), true)};
                    m_parent.DataStore.CreateNode(node);
                    // The forward HasComponent reference from Server is what FindServers browses
                    // to find registered servers.
                    m_parent.DataStore.AddReference(new NodeId(NodeIds.Server), registered_node, ReferenceTypeIds.HasComponent, true);
                }
                else
                {
                    ((DataValue)node.Value).ServerTimestamp = DateTime.UtcNow;
                    ((DataValue)node.Value).Value = new Variant(new ExtensionObject(registerServerRequest.Server));
                    // Persists the refreshed timestamp and value, which restarts the freshness
                    // window.
                    m_parent.DataStore.UpdateNodes(new INode[] { node });
                }

                return response;
            }

            /// <summary>
            /// Runs on a standard ThreadPool thread. It performs the calls and transmits the
            /// response with the RequestId that ProcessMessage stored. If anything throws, the
            /// exception is only logged and the client gets no reply.
            /// </summary>
            void CallAsyncThread(object arg)
            {
                try
                {
                    CallRequest callRequest = (CallRequest)arg;
                    IOpcResponse response = Call(callRequest);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        OpcBaseProtocol.TransmitMessage(m_tcpSession, response, callRequest.RequestId, ms);
                    }
                }
                catch (Exception ex)
                {
                    OpcTcpServer.LogException("Exception in CallAsyncThread", ex, EventLogEntryType.Error);
                }
            }

            /// <summary>
            /// Returns the marker at once so ProcessMessage sends nothing. The request object
            /// itself is passed to the pool thread.
            /// </summary>
            private IOpcResponse CallAsync(IOpcRequest request)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.CallAsyncThread), request);
                return new DontSendResponseNow();
            }

            /// <summary>
            /// Calls each method in order. Failures are kept per method: the failing entry gets the
            /// exception's status, or BadInternalError for other exceptions, and later methods
            /// still run. SetDiagnostic also writes into the shared response header, so
            /// ServiceResult reflects the last failure even when other calls succeeded.
            /// </summary>
            private CallResponse Call(IOpcRequest request)
            {

                CallRequest callRequest = (CallRequest)request;

                // The method list is assembled only when verbose tracing is on, which avoids
                // building the string otherwise.
                if (OpcTcpServer.Log.Switch.Level >= SourceLevels.Verbose)
                {
                    string message = "CallRequest";
                    for (int i = 0; i < callRequest.MethodsToCall.Length; i++)
                    {
                        message += " " + callRequest.MethodsToCall[i].MethodId.ToString();

                    }
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, message);
                }


                CallResponse response = new CallResponse();
                response.ResponseHeader = CreateHeader(callRequest.RequestHeader.RequestHandle);

                if (callRequest.MethodsToCall != null)
                {
                    response.Results = new CallMethodResult[callRequest.MethodsToCall.Length];

                    for (int i = 0; i < callRequest.MethodsToCall.Length; i++)
                    {
                        CallMethodRequest node = callRequest.MethodsToCall[i];

                        CallMethodResult result = new CallMethodResult();
                        result.StatusCode = StatusCodes.Good;

                        try
                        {
                            Variant[] output = m_parent.DataStore.Call(node.ObjectId, node.MethodId, node.InputArguments);
                            result.OutputArguments = output;

                        }
                        catch (OpcException e)
                        {
                            SetDiagnostic(response, e);
                            result.StatusCode = e.Status;
                            OpcTcpServer.Log.TraceEvent(TraceEventType.Error, 0, "Error in Call: " + e.Message);

                        }
                        catch (Exception e)
                        {
                            SetDiagnostic(response, e);
                            result.StatusCode = StatusCodes.BadInternalError;
                            OpcTcpServer.Log.TraceEvent(TraceEventType.Error, 0, "Error in Call: " + e.Message);

                        }

                        // Input arguments are not checked individually, so this always returns an
                        // empty array.
                        result.InputArgumentResults = new StatusCodes[0];

                        response.Results[i] = result;


                    }
                }

                return response;
            }

            /// <summary>
            /// Creates one node per item, in request order. The node object is chosen by NodeClass
            /// and filled from the attribute object decoded with the item. Each node gets an
            /// inverse reference to its parent and a forward HasTypeDefinition reference, and the
            /// parent gets a matching forward reference.
            /// </summary>
            private AddNodesResponse AddNodes(AddNodesRequest addNodesRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "AddNodes");

                AddNodesResponse response = new AddNodesResponse();
                response.ResponseHeader = CreateHeader(addNodesRequest.RequestHeader.RequestHandle);

                List<AddNodesResult> results = new List<AddNodesResult>();

                foreach (AddNodesItem node_to_add in addNodesRequest.NodesToAdd)
                {
                    // Create the new node
                    INode node = null;

                    // The attribute object is cast to the class-specific type inside each case
                    // below. Attributes that do not match the NodeClass throw an
                    // InvalidCastException, which ProcessMessage reports as a transport error.
                    INodeAttributes node_attributes = (INodeAttributes)node_to_add.NodeAttributes.GetObject();

                    switch (node_to_add.NodeClass)
                    {
                        case NodeClass.Object:
                            {
                                node = new ObjectNode();
                                ((ObjectNode)node).EventNotifier = ((ObjectAttributes)node_attributes).EventNotifier;
                                break;
                            }
                        case NodeClass.Variable:
                            {
                                node = new VariableNode();

                                ((VariableNode)node).AccessLevel = ((VariableAttributes)node_attributes).AccessLevel;
                                ((VariableNode)node).ArrayDimensions = ((VariableAttributes)node_attributes).ArrayDimensions;
                                ((VariableNode)node).DataType = ((VariableAttributes)node_attributes).DataType;
                                ((VariableNode)node).Historizing = ((VariableAttributes)node_attributes).Historizing;
                                ((VariableNode)node).MinimumSamplingInterval = ((VariableAttributes)node_attributes).MinimumSamplingInterval;
                                ((VariableNode)node).Value = ((VariableAttributes)node_attributes).Value;
                                ((VariableNode)node).ValueRank = ((VariableAttributes)node_attributes).ValueRank;


                                break;
                            }
                        case NodeClass.Method:
                            {
                                node = new MethodNode();
                                ((MethodNode)node).Executable = ((MethodAttributes)node_attributes).Executable;
                                ((MethodNode)node).UserExecutable = ((MethodAttributes)node_attributes).UserExecutable;

                                break;
                            }
                        case NodeClass.ObjectType:
                            {
                                node = new ObjectTypeNode();
                                ((ObjectTypeNode)node).IsAbstract = ((ObjectTypeAttributes)node_attributes).IsAbstract;
                                break;


                            }
                        case NodeClass.VariableType:
                            {
                                node = new VariableTypeNode();
                                ((VariableTypeNode)node).ArrayDimensions = ((VariableTypeAttributes)node_attributes).ArrayDimensions;
                                ((VariableTypeNode)node).DataType = ((VariableTypeAttributes)node_attributes).DataType;
                                ((VariableTypeNode)node).Value = ((VariableTypeAttributes)node_attributes).Value;
                                ((VariableTypeNode)node).ValueRank = ((VariableTypeAttributes)node_attributes).ValueRank;
                                ((VariableTypeNode)node).IsAbstract = ((VariableTypeAttributes)node_attributes).IsAbstract;

                                break;
                            }
                        case NodeClass.ReferenceType:
                            {
                                node = new ReferenceTypeNode();
                                ((ReferenceTypeNode)node).InverseName = ((ReferenceTypeAttributes)node_attributes).InverseName;
                                ((ReferenceTypeNode)node).IsAbstract = ((ReferenceTypeAttributes)node_attributes).IsAbstract;
                                ((ReferenceTypeNode)node).Symmetric = ((ReferenceTypeAttributes)node_attributes).Symmetric;
                                break;
                            }
                        case NodeClass.DataType:
                            {
                                node = new DataTypeNode();
                                ((DataTypeNode)node).IsAbstract = ((DataTypeAttributes)node_attributes).IsAbstract;
                                break;
                            }
                        case NodeClass.View:
                            {
                                node = new ViewNode();
                                ((ViewNode)node).ContainsNoLoops = ((ViewAttributes)node_attributes).ContainsNoLoops;
                                ((ViewNode)node).EventNotifier = ((ViewAttributes)node_attributes).EventNotifier;
                                break;
                            }
                        default:
                            {
                                // An unsupported class ends the whole request with a fault. Nodes
                                // created earlier in the loop remain in the store.
                                throw new OpcException("Node type not supported", StatusCodes.BadNodeClassInvalid);
                            }
                    }

                    node.Description = node_attributes.Description;
                    node.DisplayName = node_attributes.DisplayName;
                    node.UserWriteMask = node_attributes.UserWriteMask;
                    node.WriteMask = node_attributes.WriteMask;

                    node.NodeClass = node_to_add.NodeClass;
                    node.BrowseName = node_to_add.BrowseName;
                    // The requested id is used as-is; no new id is assigned here.
                    node.NodeId = (NodeId)node_to_add.RequestedNewNodeId;

                    // add reference to parent
                    ReferenceNode parent_reference = new ReferenceNode();
                    parent_reference.ReferenceTypeId = node_to_add.ReferenceTypeId;
                    parent_reference.TargetId = node_to_add.ParentNodeId;
                    // Inverse reference from the new node back to its parent, using the reference
                    // type the client asked for.
                    parent_reference.IsInverse = true;

                    // add reference to TypeDefiniton
                    ReferenceNode type_reference = new ReferenceNode();
                    type_reference.ReferenceTypeId = new NodeId(ReferenceTypeIds.HasTypeDefinition);
                    type_reference.TargetId = node_to_add.TypeDefinition;

                    node.References = new List<ReferenceNode>() { parent_reference, type_reference };

                    AddNodesResult result = new AddNodesResult();

                    // Add to data store
                    m_parent.DataStore.CreateNode(node);
                    result.AddedNodeId = node.NodeId;
                    // Adds the parent's forward reference after the node exists. The reference
                    // type is the numeric part of the requested type id.
                    m_parent.DataStore.AddReference((NodeId)node_to_add.ParentNodeId, result.AddedNodeId, (ReferenceTypeIds)(uint)node_to_add.ReferenceTypeId.Numeric, true);

                    result.StatusCode = StatusCodes.Good;

                    results.Add(result);
                }

                response.Results = results.ToArray();

                return response;
            }

            /// <summary>
            /// Follows each relative path one element at a time from its starting node. The result
            /// records the node reached and how many elements were left unresolved.
            /// </summary>
            private TranslateBrowsePathsToNodeIdsResponse TranslateBrowsePathsToNodeIds(TranslateBrowsePathsToNodeIdsRequest translateBrowsePathsToNodeIdsRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "TranslateBrowsePathsToNodeIds");

                try
                {
                    TranslateBrowsePathsToNodeIdsResponse response = new TranslateBrowsePathsToNodeIdsResponse();
                    response.ResponseHeader = CreateHeader(translateBrowsePathsToNodeIdsRequest.RequestHeader.RequestHandle);

                    List<BrowsePathResult> results = new List<BrowsePathResult>();

                    foreach (BrowsePath path in translateBrowsePathsToNodeIdsRequest.BrowsePaths)
                    {
                        INode node = m_parent.DataStore.RetrieveNode(path.StartingNode);
                        // Counts down from the element count for each element resolved. Example:
                        // three elements with the second one failing leave 2, giving BadNoMatch,
                        // RemainingPathIndex 2 and no target id. An unknown starting node leaves
                        // 3. An empty path gives 0 and Good, with the starting node as target.
                        uint path_index = (uint)path.RelativePath.Elements.Length;
                        if (node != null)
                        {

                            foreach (RelativePathElement element in path.RelativePath.Elements)
                            {
                                node = m_parent.DataStore.GetRelatedNode(node, element.TargetName.Name, (ReferenceTypeIds)(uint)element.ReferenceTypeId.Numeric, (element.IsInverse) ? BrowseDirection.Inverse : BrowseDirection.Forward);
                                if (node == null)
                                    break;
                                path_index--;
                            }
                        }

                        BrowsePathResult result = new BrowsePathResult();

                        if (path_index > 0)
                            result.StatusCode = StatusCodes.BadNoMatch;
                        else
                            result.StatusCode = StatusCodes.Good;

                        BrowsePathTarget target = new BrowsePathTarget();
                        target.RemainingPathIndex = path_index;
                        // The node becomes null when a step fails, so a partly resolved path
                        // reports no target id.
                        target.TargetId = (node != null) ? new ExpandedNodeId(node.NodeId) : null;
                        result.Targets = new BrowsePathTarget[] { target };

                        results.Add(result);

                    }

                    response.Results = results.ToArray();

                    return response;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Answers Good with an empty list for each subscription id. No subscription is moved
            /// between sessions.
            /// </summary>
            private TransferSubscriptionsResponse TransferSubscriptions(TransferSubscriptionsRequest transferSubscriptionsRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "TransferSubscriptions");


                TransferSubscriptionsResponse response = new TransferSubscriptionsResponse();
                response.ResponseHeader = CreateHeader(transferSubscriptionsRequest.RequestHeader.RequestHandle);

                List<TransferResult> results = new List<TransferResult>();

                foreach (uint id in transferSubscriptionsRequest.SubscriptionIds)
                {
                    TransferResult result = new TransferResult();
                    result.AvailableSequenceNumbers = new string[0];
                    result.StatusCode = StatusCodes.Good;

                    results.Add(result);
                }

                response.Results = results.ToArray();

                return response;
            }

            /// <summary>
            /// No notification messages are kept for retransmission. The reply is always
            /// BadMessageNotAvailable with an empty message that echoes the requested sequence
            /// number.
            /// </summary>
            private RepublishResponse Republish(RepublishRequest republishRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "Republish");

                RepublishResponse response = new RepublishResponse();
                response.ResponseHeader = CreateHeader(republishRequest.RequestHeader.RequestHandle);

                //Listing of the messages available to Republish.
                //The availability of Message retransmission is subject to the configured lifetime of the Subscription. 
                //This list is empty if none of the requested Messages are available.

                response.NotificationMessage = new NotificationMessage();
                response.NotificationMessage.NotificationData = new ExtensionObject[0];
                response.NotificationMessage.SequenceNumber = republishRequest.RetransmitSequenceNumber;
                // The publish time is set one hour in the past.
                response.NotificationMessage.PublishTime = DateTime.UtcNow.AddHours(-1);

                response.ResponseHeader.ServiceResult = StatusCodes.BadMessageNotAvailable;

                return response;
            }

            /// <summary>
            /// The store's Redirects removes the registrations. Any failure is rethrown as
            /// BadInternalError, so the client receives a ServiceFault.
            /// </summary>
            private UnregisterNodesResponse UnregisterNodes(UnregisterNodesRequest unregisterNodesRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "UnregisterNodes");

                UnregisterNodesResponse response = new UnregisterNodesResponse();
                response.ResponseHeader = CreateHeader(unregisterNodesRequest.RequestHeader.RequestHandle);

                try
                {
                    m_parent.DataStore.Redirects.DeleteNodes(unregisterNodesRequest.NodesToUnregister, false);

                }
                catch (Exception ex)
                {
                    throw new OpcException("Couldn't unregister node: " + ex.Message, StatusCodes.BadInternalError);
                }

                return response;
            }

            /// <summary>
            /// RegisteredNodeIds is whatever Redirects returns for the requested ids. Any failure
            /// becomes a BadInternalError fault.
            /// </summary>
            private RegisterNodesResponse RegisterNodes(RegisterNodesRequest registerNodesRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "RegisterNodes");
                RegisterNodesResponse response = new RegisterNodesResponse();
                response.ResponseHeader = CreateHeader(registerNodesRequest.RequestHeader.RequestHandle);

                try
                {
                    response.RegisteredNodeIds = m_parent.DataStore.Redirects.RegisterNodes(registerNodesRequest.NodesToRegister);

                }
                catch (Exception ex)
                {
                    throw new OpcException("Couldn't register node: " + ex.Message, StatusCodes.BadInternalError);
                }

                return response;
            }

            /// <summary>
            /// Each id is removed only within this session. Ids that are unknown or owned by
            /// another session report BadSubscriptionIdInvalid; the rest report Good.
            /// </summary>
            private DeleteSubscriptionsResponse DeleteSubscriptions(DeleteSubscriptionsRequest deleteSubscriptionsRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "DeleteSubscriptions");

                DeleteSubscriptionsResponse response = new DeleteSubscriptionsResponse();
                response.ResponseHeader = CreateHeader(deleteSubscriptionsRequest.RequestHeader.RequestHandle);

                List<StatusCodes> results = new List<StatusCodes>();

                foreach (uint id in deleteSubscriptionsRequest.SubscriptionIds)
                {
                    StatusCodes result = StatusCodes.Good;

                    if (!m_parent.m_subscriptionManager.RemoveSubscription(m_sessionId, id))
                        result = StatusCodes.BadSubscriptionIdInvalid;

                    results.Add(result);
                }

                response.Results = results.ToArray();

                return response;
            }

            /// <summary>
            /// Adds each reference in request order and reports Good for it. If the store throws,
            /// the whole request fails and references added earlier stay.
            /// </summary>
            private AddReferencesResponse AddReferences(AddReferencesRequest addReferencesRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "AddReferences");

                AddReferencesResponse response = new AddReferencesResponse();
                response.ResponseHeader = CreateHeader(addReferencesRequest.RequestHeader.RequestHandle);

                List<StatusCodes> result_list = new List<StatusCodes>();

                foreach (AddReferencesItem reference in addReferencesRequest.ReferencesToAdd)
                {
                    m_parent.DataStore.AddReference(reference.SourceNodeId, (NodeId)reference.TargetNodeId, (ReferenceTypeIds)(uint)reference.ReferenceTypeId.Numeric, reference.IsForward);
                    result_list.Add(StatusCodes.Good);
                }

                response.Results = result_list.ToArray();

                return response;
            }

            /// <summary>
            /// Removes each reference with the client's direction and bidirectional flags and
            /// reports Good for it. A throwing store fails the whole request.
            /// </summary>
            private DeleteReferencesResponse DeleteReferences(DeleteReferencesRequest deleteReferencesRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "DeleteReferences");

                DeleteReferencesResponse response = new DeleteReferencesResponse();
                response.ResponseHeader = CreateHeader(deleteReferencesRequest.RequestHeader.RequestHandle);

                List<StatusCodes> result_list = new List<StatusCodes>();

                foreach (DeleteReferencesItem reference in deleteReferencesRequest.ReferencesToDelete)
                {
                    m_parent.DataStore.RemoveReference(reference.SourceNodeId, (NodeId)reference.TargetNodeId, (ReferenceTypeIds)(uint)reference.ReferenceTypeId.Numeric, reference.IsForward, reference.DeleteBidirectional);
                    result_list.Add(StatusCodes.Good);
                }

                response.Results = result_list.ToArray();

                return response;
            }

            /// <summary>
            /// Deletes the nodes in two batches: first those whose target references should also
            /// go, then the rest. Request order is not preserved across the batches.
            /// </summary>
            private DeleteNodesResponse DeleteNodes(DeleteNodesRequest deleteNodesRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "DeleteNodes");

                DeleteNodesResponse response = new DeleteNodesResponse();
                response.ResponseHeader = CreateHeader(deleteNodesRequest.RequestHeader.RequestHandle);

                List<StatusCodes> result_list = new List<StatusCodes>();

                LinkedList<NodeId> with_references = new LinkedList<NodeId>();
                LinkedList<NodeId> without_references = new LinkedList<NodeId>();

                // Results is sized to the request up front. Entries keep their default value
                // unless a store error marks them all BadInternalError.
                response.Results = new StatusCodes[deleteNodesRequest.NodesToDelete.Length];

                foreach (DeleteNodesItem node in deleteNodesRequest.NodesToDelete)
                {
                    if (node.DeleteTargetReferences)
                        with_references.AddLast(node.NodeId);
                    else
                        without_references.AddLast(node.NodeId);
                }

                try
                {
                    // An empty batch is skipped rather than passed to the store.
                    if (with_references.Count > 0)
                        m_parent.DataStore.DeleteNodes(with_references, true);
                    if (without_references.Count > 0)
                        m_parent.DataStore.DeleteNodes(without_references, false);
                }
                catch (Exception ex)
                {
                    OpcTcpServer.LogException("Error in Delete nodes", ex, EventLogEntryType.Error);
                    // A failure in either batch marks every entry, including nodes that may
                    // already have been deleted.
                    for (int i = 0; i < response.Results.Length; i++)
                        response.Results[i] = StatusCodes.BadInternalError;
                }

                return response;
            }

            /// <summary>
            /// The subscription must belong to this session. Each id then reports Good, or
            /// BadMonitoredItemIdInvalid if the manager could not remove it.
            /// </summary>
            private DeleteMonitoredItemsResponse DeleteMonitoredItems(DeleteMonitoredItemsRequest deleteMonitoredItemsRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "DeleteMonitoredItems");

                if (!m_parent.m_subscriptionManager.ContainsSubscription(m_sessionId, deleteMonitoredItemsRequest.SubscriptionId))
                    throw new OpcException("No such subscription", StatusCodes.BadSubscriptionIdInvalid);

                DeleteMonitoredItemsResponse response = new DeleteMonitoredItemsResponse();
                response.ResponseHeader = CreateHeader(deleteMonitoredItemsRequest.RequestHeader.RequestHandle);

                List<StatusCodes> results = new List<StatusCodes>();

                foreach (uint id in deleteMonitoredItemsRequest.MonitoredItemIds)
                {
                    StatusCodes result = StatusCodes.Good;

                    if (!m_parent.m_subscriptionManager.RemoveMonitoredItem(m_sessionId, deleteMonitoredItemsRequest.SubscriptionId, id))
                        result = StatusCodes.BadMonitoredItemIdInvalid;

                    results.Add(result);
                }

                response.Results = results.ToArray();

                return response;
            }

            /// <summary>
            /// Asks AbortableThreadPool to cancel work whose state is a Message carrying the handle
            /// the client wants cancelled. CancelCount is 1 whenever the pool reports any
            /// cancellation, whatever the actual number.
            /// </summary>
            private CancelResponse Cancel(CancelRequest cancelRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "Cancel");

                CancelResponse response = new CancelResponse();
                response.ResponseHeader = CreateHeader(cancelRequest.RequestHeader.RequestHandle);
                response.CancelCount = 0;

                if (AbortableThreadPool.Cancel(delegate(Object state)
                    {
                        if (!(state is OpcBaseProtocol.Message))
                            return false;
                        OpcBaseProtocol.Message message = (OpcBaseProtocol.Message)state;
                        return (message.RequestHandle == cancelRequest.RequestHandle);
                    }, true) != 0)
                    response.CancelCount = 1;

                return response;
            }

            private CreateMonitoredItemsResponse CreateMonitoredItems(CreateMonitoredItemsRequest createMonitoredItemsRequest)
            {
                // Builds a one-line description of every item only when verbose tracing is on.
                // Each item shows node id, queue size, sampling interval and, for a data change
                // filter, its trigger.
                if (OpcTcpServer.Log.Switch.Level >= SourceLevels.Verbose)
                {
                    string message = "CreateMonitoredItemsRequest";
                    for (int i = 0; i < createMonitoredItemsRequest.ItemsToCreate.Length; i++)
                    {
                        message += " " + createMonitoredItemsRequest.ItemsToCreate[i].ItemToMonitor.NodeId.ToString();
                        message += " (" + createMonitoredItemsRequest.ItemsToCreate[i].RequestedParameters.QueueSize +
                            "," + createMonitoredItemsRequest.ItemsToCreate[i].RequestedParameters.SamplingInterval;
                        if (createMonitoredItemsRequest.ItemsToCreate[i].RequestedParameters.Filter != null &&
                            createMonitoredItemsRequest.ItemsToCreate[i].RequestedParameters.Filter.GetObject() is DataChangeFilter)
                        {
                            DataChangeFilter filter = (DataChangeFilter)createMonitoredItemsRequest.ItemsToCreate[i].RequestedParameters.Filter.GetObject();
                            message += "," + filter.Trigger.ToString();
                        }
                        message += ")";
                    }
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, message);
                }

                // Rejects the whole request when the subscription is not owned by this session.
                if (!m_parent.m_subscriptionManager.ContainsSubscription(m_sessionId, createMonitoredItemsRequest.SubscriptionId))
                    throw new OpcException("No such subscription", StatusCodes.BadSubscriptionIdInvalid);

                try
                {

                    CreateMonitoredItemsResponse response = new CreateMonitoredItemsResponse();
                    response.ResponseHeader = CreateHeader(createMonitoredItemsRequest.RequestHeader.RequestHandle);
                    if (createMonitoredItemsRequest.ItemsToCreate != null)
                    {
                        response.Results = new MonitoredItemCreateResult[createMonitoredItemsRequest.ItemsToCreate.Length];
                        for (int i = 0; i < createMonitoredItemsRequest.ItemsToCreate.Length; i++)
                        {
                            MonitoredItemCreateRequest request = createMonitoredItemsRequest.ItemsToCreate[i];
                            MonitoredItemCreateResult result = m_parent.m_subscriptionManager.CreateMonitoredItem(m_sessionId, createMonitoredItemsRequest.SubscriptionId, request);
                            // A null result from the manager marks only that item
                            // BadSubscriptionIdInvalid.
                            if (result == null)
                            {
                                result = new MonitoredItemCreateResult();
                                result.StatusCode = StatusCodes.BadSubscriptionIdInvalid;
                            }

                            response.Results[i] = result;
                        }
                    }

                    return response;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Waits up to 100 ms on the manager's WaitQueue, returning earlier if it is signalled,
            /// then tries again. If still nothing is ready, publish_or_wait queues another attempt
            /// and returns the marker. A pending Publish is therefore polled about every 100 ms
            /// until data arrives. Failures go to System.Diagnostics.Trace, not to the "Opc"
            /// source.
            /// </summary>
            void PublishAsyncThread(object arg)
            {
                IOpcRequest request = (IOpcRequest)arg;
                try
                {
                    m_parent.m_subscriptionManager.WaitQueue.WaitOne(100);
                    IOpcResponse response = publish_or_wait(request);
                    if (response as OpcTcpServer.DontSendResponseNow != null)
                        return;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        if (!OpcBaseProtocol.TransmitMessage(m_tcpSession, response, request.RequestId, ms))
                        {
                            Trace.TraceWarning("Couldn't transmit publish response");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Exception in PublishAsyncThread: " + ex.Message);
                }
            }

            /// <summary>
            /// Moves the retry to a pool thread and tells the caller to send nothing for now.
            /// </summary>
            private IOpcResponse PublishAsync(IOpcRequest request)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.PublishAsyncThread), request);
                return new DontSendResponseNow();
            }

            /// <summary>
            /// Entry point from ProcessRequest. The first attempt runs on the worker thread, and
            /// later attempts run on pool threads.
            /// </summary>
            private IOpcResponse Publish(IOpcRequest request)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "Publish");

                return publish_or_wait(request);
            }

            /// <summary>
            /// Fetches the next notification of any subscription in this session. Without one, the
            /// request is handed to PublishAsync. With one, the response carries its subscription
            /// id, the message and the more-available flag. Every acknowledgement is answered Good
            /// without being passed to the manager.
            /// </summary>
            private IOpcResponse publish_or_wait(IOpcRequest request)
            {
                PublishRequest publishRequest = (PublishRequest)request;

                PublishResponse response = new PublishResponse();
                response.ResponseHeader = CreateHeader(publishRequest.RequestHeader.RequestHandle);

                //A list of sequence number which uniquely identify messages requested to be acknowledged.
                response.AvailableSequenceNumbers = new uint[0];


                //True if there are more NotificationMessages available for the subscription.
                //False if all NotificationMessages for the subscription have been returned.
                //This argument is required so that Clients know if they should issue another Publish request
                //without waiting for the next publishing interval.
                response.MoreNotifications = false;

                //The NotificationMessage that contains the Subscription data.
                response.NotificationMessage = new NotificationMessage();

                //List of diagnostic information regarding the content values in the Acknowledgements parameter of the
                //request
                response.DiagnosticInfos = new DiagnosticInfo[0];
                uint subscriptionId;
                NotificationMessage notification;
                bool more;
                // The manager chooses which of this session's subscriptions supplies the
                // notification.
                m_parent.m_subscriptionManager.GetNotifications(m_sessionId, out subscriptionId, out notification, out more);
                if (notification != null)
                {
                    response.SubscriptionId = subscriptionId;
                    response.NotificationMessage = notification;
                    response.MoreNotifications = more;
                }
                else
                {
                    // Returning here leaves no response to send, and the same request is retried
                    // later on a pool thread.
                    return PublishAsync(request);
                }

                // Results has one Good entry per acknowledgement, in the same order.
                if (publishRequest.SubscriptionAcknowledgements != null)
                {
                    response.Results = new StatusCodes[publishRequest.SubscriptionAcknowledgements.Length];
                    for (int i = 0; i < publishRequest.SubscriptionAcknowledgements.Length; i++)
                    {
                        response.Results[i] = StatusCodes.Good;
                    }
                }

                return response;
            }

            /// <summary>
            /// The manager assigns the id and may revise the requested lifetime, interval and
            /// keep-alive. The revised values are returned to the client unchanged.
            /// </summary>
            private CreateSubscriptionResponse CreateSubscription(CreateSubscriptionRequest createSubscriptionRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "CreateSubscription");

                CreateSubscriptionResponse response = new CreateSubscriptionResponse();
                response.ResponseHeader = CreateHeader(createSubscriptionRequest.RequestHeader.RequestHandle);

                uint subscriptionId, revisedLifetimeCount;
                double revisedPublishingInterval;
                uint revisedMaxKeepAliveCount;
                subscriptionId = m_parent.m_subscriptionManager.CreateSubscription(m_sessionId, createSubscriptionRequest,
                    out revisedLifetimeCount, out revisedPublishingInterval, out revisedMaxKeepAliveCount);

                response.RevisedLifetimeCount = revisedLifetimeCount;
                response.RevisedPublishingInterval = revisedPublishingInterval;
                response.RevisedMaxKeepAliveCount = revisedMaxKeepAliveCount;

                response.SubscriptionId = subscriptionId;

                return response;
            }

            /// <summary>
            /// Browse never hands out continuation points, so any BrowseNext gets one
            /// BadContinuationPointInvalid result.
            /// </summary>
            private BrowseNextResponse BrowseNext(BrowseNextRequest browseNextRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "BrowseNext");

                BrowseNextResponse response = new BrowseNextResponse();
                response.ResponseHeader = CreateHeader(browseNextRequest.RequestHeader.RequestHandle);

                BrowseResult result = new BrowseResult();
                result.StatusCode = StatusCodes.BadContinuationPointInvalid;
                result.ContinuationPoint = null;

                response.Results = new BrowseResult[] { result };

                return response;
            }

            /// <summary>
            /// Releases the subscriptions and data-store session for this id. The connection stays
            /// open, and the logged-in user remains set.
            /// </summary>
            private CloseSessionResponse CloseSession(CloseSessionRequest closeSessionRequest)
            {
                OpcTcpServer.Log.TraceEvent(TraceEventType.Information, 0, "Closing Session");
                m_parent.m_subscriptionManager.ClearSubscriptions(m_sessionId);
                m_parent.DataStore.CloseClientSession(m_sessionId);

                return new CloseSessionResponse() { ResponseHeader = CreateHeader(closeSessionRequest.RequestHeader.RequestHandle) };
            }

            /// <summary>
            /// Writes all values in one store call, then reads back the status each entry carries.
            /// Entries start as Good, so one the store leaves untouched reports Good. Results and
            /// the linked list are walked in step, so the store must keep the list's order and
            /// length.
            /// </summary>
            private WriteResponse Write(WriteRequest writeRequest)
            {
                if (OpcTcpServer.Log.Switch.Level >= SourceLevels.Verbose)
                {
                    string message = "WriteRequest";
                    for (int i = 0; i < writeRequest.NodesToWrite.Length; i++)
                    {
                        message += " " + writeRequest.NodesToWrite[i].NodeId.ToString();
                    }
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, message);
                }

                try
                {
                    WriteResponse response = new WriteResponse();
                    response.ResponseHeader = CreateHeader(writeRequest.RequestHeader.RequestHandle);

                    LinkedList<DataValueEx> attribs = new LinkedList<DataValueEx>();

                    foreach (WriteValue req in writeRequest.NodesToWrite)
                    {
                        // The wire attribute id is cast through int to the AttributeIds enum, and
                        // the value is taken from inside the DataValue the client sent.
                        attribs.AddLast(new DataValueEx(req.NodeId, (AttributeIds)(int)req.AttributeId,
                                    req.Value.Value, StatusCodes.Good, new DateTime(1, 1, 1)));
                    }

                    m_parent.DataStore.WriteNodeAttributes(attribs);

                    response.Results = new StatusCodes[writeRequest.NodesToWrite.Length];
                    int i = 0;
                    LinkedListNode<DataValueEx> current = attribs.First;

                    foreach (WriteValue req in writeRequest.NodesToWrite)
                    {
                        response.Results[i++] = current.Value.StatusCode;
                        if (current.Value.StatusCode != StatusCodes.Good)
                        {
                            OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, "Bad write for " + current.Value.NodeId.ToString() + ": " + current.Value.StatusCode.ToString());
                        }
                        current = current.Next;
                    }
                    return response;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Browses each node separately, in request order. All of its references go into a
            /// single result with no continuation point. A null NodesToBrowse leaves Results unset.
            /// </summary>
            private BrowseResponse Browse(BrowseRequest browseRequest)
            {
                if (OpcTcpServer.Log.Switch.Level >= SourceLevels.Verbose)
                {
                    string message = "BrowseRequest";
                    for (int i = 0; i < browseRequest.NodesToBrowse.Length; i++)
                    {
                        message += " " + browseRequest.NodesToBrowse[i].NodeId.ToString();
                    }
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, message);
                }
                try
                {

                    BrowseResponse response = new BrowseResponse();
                    response.ResponseHeader = CreateHeader(browseRequest.RequestHeader.RequestHandle);
                    if (browseRequest.NodesToBrowse != null)
                    {
                        response.Results = new BrowseResult[browseRequest.NodesToBrowse.Length];

                        for (int i = 0; i < browseRequest.NodesToBrowse.Length; i++)
                        {
                            BrowseDescription node = browseRequest.NodesToBrowse[i];

                            BrowseResult result = new BrowseResult();

                            // A missing reference type is replaced with numeric id 0 so the cast
                            // below has a value to read.
                            if (node.ReferenceTypeId == null)
                                node.ReferenceTypeId = new NodeId(0, 0);

                            result.References = m_parent.DataStore.BrowseNode(node.NodeId, (ReferenceTypeIds)(uint)node.ReferenceTypeId.Numeric, node.BrowseDirection).ToArray();

                            result.ContinuationPoint = null;
                            response.Results[i] = result;

                        }
                    }
                    return response;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }


            /// <summary>
            /// Does server overrides on a readitem
            /// </summary>
            private DataValue do_server_override(ReadValueId target, DataValueEx source)
            {
                // handle Read requests from clients
                if (target.NodeId == NodeIds.Server_ServerStatus_CurrentTime)
                {
                    // Only Value reads of CurrentTime are replaced, with the time of the read.
                    // Other attributes of that node come from the store.
                    if (target.AttributeId == (uint)AttributeIds.Value)
                    {
                        source.Value = new Variant(DateTime.UtcNow);
                    }
                }

                if (target.NodeId == NodeIds.Server_NamespaceArray)
                {
                    if (target.AttributeId == (uint)AttributeIds.Value)
                    {
                        // NamespaceArray's value comes from the store's namespace list at each
                        // read rather than from the stored attribute.
                        source.Value = new Variant(m_parent.DataStore.GetNamespaces());
                    }
                }
                return source;
            }

            /// <summary>
            /// Reads all attributes in one store call, applies the server overrides, and returns
            /// one result per requested item in order. On an exception the response still returns:
            /// diagnostics are set, and any Good or missing entries take the service result.
            /// </summary>
            private ReadResponse Read(ReadRequest readRequest)
            {
                if (OpcTcpServer.Log.Switch.Level >= SourceLevels.Verbose)
                {
                    string message = "ReadRequest";
                    for (int i = 0; i < readRequest.NodesToRead.Length; i++)
                    {
                        message += " " + readRequest.NodesToRead[i].NodeId.ToString();
                    }
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Verbose, 0, message);
                }

                ReadResponse read_response = new ReadResponse();

                try
                {
                    read_response.ResponseHeader = CreateHeader(readRequest.RequestHeader.RequestHandle);
                    if (readRequest.NodesToRead == null)
                    {
                        return read_response;
                    }

                    LinkedList<DataValueEx> attribs = new LinkedList<DataValueEx>();

                    foreach (ReadValueId req in readRequest.NodesToRead)
                    {
                        attribs.AddLast(new DataValueEx(req.NodeId, (AttributeIds)(int)req.AttributeId,
                                    null, StatusCodes.Good, new DateTime(1, 1, 1)));
                    }
                    // MaxAge is truncated to int for the store. Example: 1500.9 becomes 1500.
                    m_parent.DataStore.ReadNodeAttributes(attribs, (int)readRequest.MaxAge);

                    read_response.Results = new DataValue[readRequest.NodesToRead.Length];
                    int i = 0;
                    LinkedListNode<DataValueEx> current = attribs.First;

                    foreach (ReadValueId req in readRequest.NodesToRead)
                    {
                        // The linked list and the request are walked in step, so result i belongs
                        // to request i.
                        read_response.Results[i++] = do_server_override(req, current.Value);
                        current = current.Next;
                    }
                }
                catch (Exception ex)
                {
                    // Results is allocated only after the store call. If the store throws, Results
                    // stays null and only the header reports the error.
                    SetDiagnostic(read_response, ex);
                    if (read_response.Results != null)
                    {
                        for (int i = 0; i < read_response.Results.Length; i++)
                        {
                            if (read_response.Results[i] == null)
                                read_response.Results[i] = new DataValue();
                            // Entries that were still Good are marked with the service result so
                            // they do not look successful.
                            if (read_response.Results[i].StatusCode == StatusCodes.Good)
                                read_response.Results[i].StatusCode = read_response.ResponseHeader.ServiceResult;
                        }
                    }
                    Trace.TraceWarning("Exception in Read: " + ex.Message);
                }

                if (read_response != null && read_response.Results != null)
                {
                    foreach (DataValue read_value in read_response.Results)
                    {
                        // Only the first bad status is traced. BadNodeAttributesInvalid is not
                        // traced at all.
                        if (read_value.StatusCode != StatusCodes.Good && (uint)read_value.StatusCode != ((uint)StatusCodes.BadNodeAttributesInvalid))
                        {
                            Trace.WriteLine("Read had bad return: " + read_value.StatusCode, null);
                            break;
                        }
                    }
                }

                return read_response;
            }

            /// <param name="activateSessionRequest">The activate session request.</param>
            private IOpcResponse ActivateSession(ActivateSessionRequest activateSessionRequest)
            {
                // Authenticates the session from its identity token. A username token is checked
                // against Users. An anonymous or missing token is accepted only when anonymous
                // access is allowed. X509 and issued tokens get BadNotImplemented, and any other
                // token type gets BadIdentityTokenInvalid. m_loggedinUser is set only on success.
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "ActivateSession");


                bool active;
                // ActiveSessions is shared across connections, so it is read under a lock on the
                // collection.
                lock (m_parent.DataStore.ActiveSessions)
                    active = m_parent.DataStore.ActiveSessions.Contains(m_sessionId);
                if (!active)
                {
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Warning, 0, "Activating non-existing session");
                    ServiceFault active_error_response = new ServiceFault();
                    active_error_response.ResponseHeader = CreateHeader(activateSessionRequest.RequestHeader.RequestHandle);

                    SetDiagnostic(active_error_response, new OpcException("Session not created yet", StatusCodes.BadSessionIdInvalid));

                    return active_error_response;
                }

                StatusCodes identity_response = StatusCodes.Good;

                // A missing token, or one without a TypeId, gives the enum's default value. The
                // anonymous branch below treats that value like an anonymous token.
                NodeIds typeId = (NodeIds)((activateSessionRequest.UserIdentityToken == null || (NodeId)activateSessionRequest.UserIdentityToken.TypeId == null) ? 0 : ((NodeId)activateSessionRequest.UserIdentityToken.TypeId).Numeric);

                if (activateSessionRequest.UserIdentityToken != null && typeId == NodeIds.UserNameIdentityToken_Encoding_DefaultBinary)
                {
                    UserNameIdentityToken userToken = (UserNameIdentityToken)activateSessionRequest.UserIdentityToken.GetObject();
                    // Password bytes are read as ASCII; a null password becomes the empty string.
                    // The comparison below is an exact string match.
                    string password = new System.Text.ASCIIEncoding().GetString(userToken.Password == null ? new byte[0] : (byte[])userToken.Password);

                    if (!m_parent.Users.ContainsKey(userToken.UserName))
                    {
                        OpcTcpServer.Log.TraceEvent(TraceEventType.Warning, 0, "Non-existing user");
                        identity_response = StatusCodes.BadUserAccessDenied;
                    }
                    else
                    {
                        if (m_parent.Users[userToken.UserName] != password)
                        {
                            OpcTcpServer.Log.TraceEvent(TraceEventType.Warning, 0, "Wrong password");
                            identity_response = StatusCodes.BadUserAccessDenied;
                        }
                    }

                    if (identity_response == StatusCodes.Good)
                        m_loggedinUser = userToken.UserName;
                }
                else if (activateSessionRequest.UserIdentityToken != null && typeId == NodeIds.X509IdentityToken_Encoding_DefaultBinary)
                {
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Error, 0, "X509Identity not implemented");
                    identity_response = StatusCodes.BadNotImplemented;
                }
                else if (activateSessionRequest.UserIdentityToken != null && typeId == NodeIds.IssuedIdentityToken_Encoding_DefaultBinary)
                {
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Error, 0, "IssuedIdentity not implemented");
                    identity_response = StatusCodes.BadNotImplemented;
                }
                else if (typeId == NodeIds.AnonymousIdentityToken_Encoding_DefaultBinary || typeId == default(NodeIds))
                {
                    // anonymous or no login method
                    if (!m_parent.AllowAnonymousAccess)
                    {
                        // A refused anonymous login leaves m_loggedinUser unchanged.
                        OpcTcpServer.Log.TraceEvent(TraceEventType.Warning, 0, "Anonymous Access not allowed");
                        identity_response = StatusCodes.BadUserAccessDenied;
                    }
                    else
                    {
                        m_loggedinUser = "Anonymous";
                    }
                }
                else

                {
                    // Reached only for a token whose type id matches none of the known token
                    // encodings.
                    OpcTcpServer.Log.TraceEvent(TraceEventType.Warning, 0, "No identity token");

                    identity_response = StatusCodes.BadIdentityTokenInvalid;
                }

                // Authentication done, do default responses
                ActivateSessionResponse response = new ActivateSessionResponse();

                response.ResponseHeader = CreateHeader(activateSessionRequest.RequestHeader.RequestHandle);
                // A refused identity appears only in Results. The header still says Good, while
                // ValidateSessionLogin keeps rejecting later requests.
                response.Results = new StatusCodes[] { identity_response };

                return response;
            }

            /// <param name="createSessionRequest">The create session request.</param>
            private CreateSessionResponse CreateSession(CreateSessionRequest createSessionRequest)
            {
                // Returns the connection's own id as both session id and authentication token,
                // together with the nonce from the secure-channel open. Old subscriptions under
                // this id are cleared before the session is registered with the store.
                // ActivateSession later checks ActiveSessions for this same id.
                OpcTcpServer.Log.TraceEvent(TraceEventType.Information, 0, "Creating session");

                CreateSessionResponse response = new CreateSessionResponse();

                response.ResponseHeader = CreateHeader(createSessionRequest.RequestHeader.RequestHandle);

                response.SessionId = m_sessionId;
                response.AuthenticationToken = m_sessionId;
                // The same array filled during the Open step is returned.
                response.ServerNonce = m_Nonce;

                response.ServerCertificate = m_parent.Certificate;

                response.ServerEndpoints = m_parent.Endpoints;

                // The client's own limit on response size is returned as the server's request-size
                // limit.
                response.MaxRequestMessageSize = createSessionRequest.MaxResponseMessageSize;

                // The requested timeout is accepted without change.
                response.RevisedSessionTimeout = createSessionRequest.RequestedSessionTimeout;
                try
                {
                    // Clearing first removes subscriptions left from an earlier session on this
                    // connection. A failure is only logged, and session creation continues.
                    m_parent.m_subscriptionManager.ClearSubscriptions(m_sessionId);
                }
                catch (Exception e)
                {
                    OpcTcpServer.LogException("Couldn't delete existing subscriptions in CreateSession", e, EventLogEntryType.Error);
                }
                m_parent.DataStore.CreateClientSession(m_sessionId);
                return response;

            }

            /// <param name="getendpointsrequest">The getendpointsrequest.</param>
            private GetEndpointsResponse GetEndpoints(GetEndpointsRequest getendpointsrequest)
            {
                // Returns the endpoint array built in StartListen, whatever filters the request
                // carries.
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "GetEndpoints");

                GetEndpointsResponse response = new GetEndpointsResponse();
                response.ResponseHeader = CreateHeader(getendpointsrequest.RequestHeader.RequestHandle);

                response.Endpoints = m_parent.Endpoints;

                return response;
            }

            /// <param name="findServersRequest">The find servers request.</param>
            private FindServersResponse FindServers(FindServersRequest findServersRequest)
            {
                // Lists this server first, then each registered server whose node is marked online
                // and was refreshed within the last ten minutes. Each registered entry takes the
                // first server name and the first discovery URL.
                OpcTcpServer.Log.TraceEvent(TraceEventType.Start, 0, "FindServers");

                FindServersResponse response = new FindServersResponse();
                response.ResponseHeader = CreateHeader(findServersRequest.RequestHeader.RequestHandle);

                List<ApplicationDescription> returnServers = new List<ApplicationDescription>() { m_parent.ServerInfo };

                // Registered servers are found by browsing the HasComponent children of Server for
                // the browse name "RegisteredServer".
                var res = m_parent.DataStore.BrowseNode(new NodeId(NodeIds.Server), ReferenceTypeIds.HasComponent, BrowseDirection.Forward);

                foreach (ReferenceDescription server in res)
                {
                    if (server.BrowseName.Name == "RegisteredServer")
                    {
                        VariableNode serverPointer = (VariableNode)m_parent.DataStore.RetrieveNode(server.NodeId);
                        DateTime time = ((DataValue)serverPointer.Value).ServerTimestamp;
                        RegisteredServer registeredServer = (RegisteredServer)((ExtensionObject)((DataValue)serverPointer.Value).Value).GetObject();
                        if (registeredServer.IsOnline)
                        {
                            // Example: a registration refreshed 9 minutes ago is listed; one
                            // refreshed 11 minutes ago is omitted until the server registers
                            // again.
                            if ((DateTime.UtcNow - time).TotalMinutes < 10)
                            {
                                ApplicationDescription application = new ApplicationDescription();
                                application.ApplicationUri = registeredServer.ServerUri;
                                application.ApplicationName = registeredServer.ServerNames[0];
                                application.ApplicationType = registeredServer.ServerType;
                                application.DiscoveryProfileUri = registeredServer.DiscoveryUrls[0];
                                application.GatewayServerUri = registeredServer.GatewayServerUri;
                                application.ProductUri = registeredServer.ProductUri;
                                returnServers.Add(application);
                            }
                        }
                    }
                }

                response.Servers = returnServers.ToArray();

                return response;
            }

            #endregion Handlers

            #region Private and Protected Methods

            /// <param name="buffer">The buffer.</param>
            /// <param name="offset">The offset.</param>
            private OpenSecureChannelRequest ProcessOpenRequestMessage(Byte[] buffer, int offset)
            {
                // The body must begin with the OpenSecureChannelRequest encoding id. Otherwise the
                // OpcException ends the receive loop through its general catch.
                if (Serialize.DecodeNodeId(buffer, ref offset) != new NodeId(NodeIds.OpenSecureChannelRequest_Encoding_DefaultBinary))
                {
                    throw new OpcException("OpenRequestMessage is wrong type", StatusCodes.BadDecodingError);
                }

                return Serialize.DecodeOpenSecureChannelRequest(buffer, ref offset);
            }

            /// <param name="request">The request.</param>
            private OpcBaseProtocol.Message BuildOpenResponseMessage(OpenSecureChannelRequest request, uint request_id, OpcSession session)
            {
                // A fresh 32-byte random nonce is generated for every Open and overwrites the
                // shared m_Nonce array, which CreateSession returns later.
                new RNGCryptoServiceProvider().GetBytes(m_Nonce);

                OpenSecureChannelResponse response = new OpenSecureChannelResponse();

                response.ResponseHeader = CreateHeader(request.RequestHeader.RequestHandle);

                response.SecurityToken = new ChannelSecurityToken();
                response.SecurityToken.TokenId = 1;
                // The channel id is the connection number. Example: the third accepted client gets
                // channel 3, and the token id is always 1.
                response.SecurityToken.ChannelId = (uint)m_sessionId.Numeric;
                response.SecurityToken.CreatedAt = response.ResponseHeader.Timestamp;
                response.SecurityToken.RevisedLifetime = request.RequestedLifetime;

                response.ServerProtocolVersion = 0;
                response.ServerNonce = m_Nonce;

                // An Invalid security mode is treated as None before it is stored on the session.
                if (request.SecurityMode == MessageSecurityMode.Invalid)
                    request.SecurityMode = MessageSecurityMode.None;

                // Later frames on this session use the security mode, channel id and token id
                // stored here.
                m_tcpSession.SecurityMode = request.SecurityMode;
                m_tcpSession.ChannelId = response.SecurityToken.ChannelId;
                m_tcpSession.TokenId = response.SecurityToken.TokenId;

                MemoryStream ostrm = new MemoryStream();

                Serialize.EncodeNodeId(new NodeId(response.BinaryEncodingId), ostrm);
                Serialize.EncodeOpenSecureChannelResponse(response, ostrm);

                OpcBaseProtocol.Message message = default(OpcBaseProtocol.Message);

                message.Type = OpcBaseProtocol.MessageType.Open;
                message.SerializedData = ostrm.GetBuffer();
                message.Offset = 0;
                // GetBuffer returns the stream's whole internal buffer, which can be longer than
                // the data. Length is taken from Position so only the written bytes are sent.
                message.Length = (int)ostrm.Position;
                message.RequestId = request_id;
                // Uses the current sequence number and advances the counter on the session passed
                // in.
                message.SequenceNumber = session.SequenceNumber++;


                return message;
            }

            #endregion Private and Protected Methods

            #region Members

            private Thread m_processthread;
            private OpcTcpServer m_parent;
            /// <summary>
            /// Filled with random bytes at each Open and returned by reference in CreateSession.
            /// </summary>
            private byte[] m_Nonce = new byte[32];
            /// <summary>
            /// Null until ActivateSession succeeds. It then holds the user name, or "Anonymous",
            /// and gates every request that needs login.
            /// </summary>
            private string m_loggedinUser;
            /// <summary>
            /// Key for this connection's subscriptions and data-store session, and the source of
            /// its channel id.
            /// </summary>
            private NodeId m_sessionId;
            private OpcSession m_tcpSession;
            /// <summary>
            /// Partial chunks waiting for their final chunk. Only the receive thread reads or
            /// changes this list.
            /// </summary>
            private LinkedList<OpcBaseProtocol.Message> m_broken_messages = new LinkedList<OpcBaseProtocol.Message>();

            #endregion Members
        }
        #endregion Client Connection
    }
}

/*
 * Exposes monitor discovery as OPC methods under a "MonitorSearch" object node in the server's
 * memory datastore. Initialize finds that datastore and builds the object node. It then adds
 * method nodes for port listings, an HTTP ping, two SLP queries and a baud-rate change, records
 * every NodeId it creates, and passes the same parent to a SearchRS232MonitorProgramPlugin for its
 * own nodes. Each handler checks and converts its Variant arguments and turns failures into an
 * OpcException with a status code. SLP searches open one client per gateway, gather replies
 * through a DeviceFound callback into per-client lists, sleep for the timeout, then merge the
 * results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc;
using Opc.Utilities;
using Opc.Types;

namespace Opc.Plugin
{
    /// <summary>
    /// Initialize must run before Deinitialize, because node deletion filters on the namespace of
    /// the datastore that Initialize stores.
    /// </summary>
    public class MonitorSearchPlugin : IPlugin , INodeStructureCreateable
    {
        /// <summary>
        /// Assigned only in Initialize, and read by both node creation and deletion.
        /// </summary>
        private Opc.DataStoreMemory m_memStore = null;
        /// <summary>
        /// Created at the end of CreateNodeStructure and null until then, so deletion checks it
        /// before delegating.
        /// </summary>
        private SearchRS232MonitorProgramPlugin m_searchProgram = null;

        /// <summary>
        /// Holds the object node id first, then every id returned by each CreateMethodNode call, so
        /// deletion can remove exactly what was built.
        /// </summary>
        private List<NodeId> m_createdNodes = new List<NodeId>();
        
        public MonitorSearchPlugin()
        {
        }

        #region IPlugin Members

        /// <summary>
        /// Takes the datastore at index 1 of the server's collection; the as-cast yields null when
        /// that entry is not a DataStoreMemory, which ends in an exception.
        /// </summary>
        public void Initialize(Opc.OpcTcpServer server)
        {
            // get the reference to the built-in memory datastore
            m_memStore = server.DataStore.Datastores[1] as Opc.DataStoreMemory;

            if (m_memStore == null)
            {
                throw new Exception("Couldn't find built-in memory datastore");
            }

            // The plugin's object node is built under the standard Server object, using the memory
            // datastore as both target and datastore argument.
            CreateNodeStructure( m_memStore, new NodeId(ObjectIds.Server) );
        }

        public void Deinitialize()
        {
            // Removes the recorded nodes from the same memory datastore that Initialize used.
            DeleteNodeStructurer( m_memStore );
        }

        #endregion

        #region INodeStructureCreateable Members

        /// <summary>
        /// The object node and the first five method nodes always go into m_memStore, whatever
        /// datastore is passed in; SlpSearch, SlpFindAttributes, Fix10xxBaudrate and the search
        /// program's nodes go into the datastore argument. When called from Initialize both are the
        /// same store.
        /// </summary>
        public void CreateNodeStructure( Opc.IDataStore datastore, NodeId parentNode )
        {   
            // Create node for plugin
            NodeId nodeId = NodeStructureCreator.CreateObjectNode
                (
                m_memStore, 
                parentNode, 
                "MonitorSearch",
                new ObjectNodeExecuteable(this),
                ObjectTypeIds.BaseObjectType, null
                );

            // Recorded before the method nodes, so it is in the list even if a later creation
            // throws.
            m_createdNodes.Add( nodeId );

            // CreateMethodNode returns a collection of NodeIds, all appended so they are deleted
            // with the rest; this method takes no inputs.
            m_createdNodes.AddRange( NodeStructureCreator.CreateMethodNode
                (
                    m_memStore,
                    nodeId,
                    "GetComPorts",
                    null,
					new Argument[]
					{
                        new Argument("Ports", DataTypeIds.Int32, true),
					},
					new MethodNodeExecuteable(new MethodHandler(GetComPortsMethod)),
                    null
                ) );

            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode
                (
                    m_memStore,
                    nodeId,
                    "GetUsbPorts",
                    null,
                    new Argument[]
                    {
                        new Argument("Ports", DataTypeIds.String, true),
					},
                    new MethodNodeExecuteable(new MethodHandler(GetUsbPortsMethod)),
                    null
                ));

            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode
                (
                    m_memStore,
                    nodeId,
                    "GetCanPorts",
					null,
					new Argument[]
					{
                        new Argument("Ports", DataTypeIds.Int32, true),
					},
					new MethodNodeExecuteable(new MethodHandler(GetCanPortsMethod)),
                    null
                ));

            // The single Url input is read as args[0] by GetInternetPortsMethod, which insists on
            // exactly one argument.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode
                (
                    m_memStore,
                    nodeId,
                    "GetInternetPorts",
					new Argument[]
					{
                        new Argument("Url", DataTypeIds.String),
					},
                    new Argument[]
                    {
                        new Argument("Ports", DataTypeIds.String, true),
					},
					new MethodNodeExecuteable(new MethodHandler(GetInternetPortsMethod)),
                    null
                )
                );

            // Input order must match HttpPingMethod, which reads Url from args[0] and Version from
            // args[1].
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode
                (
                    m_memStore,
                    nodeId,
                    "HttpPing",
                    new Argument[]
                    {
						new Argument("Url", DataTypeIds.String),
                        new Argument("Version", DataTypeIds.Int32),
					},
                    new Argument[]
                    {
                        new Argument("Response", DataTypeIds.String),
                        new Argument("ElapsedMs", DataTypeIds.Int32),
					},
					new MethodNodeExecuteable(new MethodHandler(HttpPingMethod)),
                    null
                )
                );

            // previous_response_list is both an input and an output, so a caller can pass the
            // returned list back into its next search.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode
                (
                    datastore,
                    nodeId,
                    "SlpSearch",
                    new Argument[]
                    {
						new Argument("service", DataTypeIds.String),
                        new Argument("previous_response_list", DataTypeIds.String),
                        new Argument("scopes", DataTypeIds.String),
                        new Argument("timeout", DataTypeIds.Int32),
					},
                    new Argument[]
                    {
                        new Argument("service_list", DataTypeIds.String, true),
                        new Argument("previous_response_list", DataTypeIds.String),
					},
					new MethodNodeExecuteable(new MethodHandler(SlpSearchMethod)),
                    null
                ) );

            // Declares four inputs, but the handler also accepts three and then uses a default
            // timeout.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode
    (
        datastore,
        nodeId,
        "SlpFindAttributes",
        new Argument[]
        {
            new Argument("url", DataTypeIds.String),
            new Argument("ip", DataTypeIds.String),
            new Argument("scopes", DataTypeIds.String),
            new Argument("timeout", DataTypeIds.Int32),
		},
        new Argument[]
        {
            new Argument("attribute_list", DataTypeIds.String),
		},
		new MethodNodeExecuteable(new MethodHandler(SlpFindAttributesMethod)),
        null
    ));

            // Seven inputs in the exact order Fix10xxBaudrateMethod reads them, and no outputs,
            // which matches the handler returning null.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode
                (
                    datastore,
                    nodeId,
                    "Fix10xxBaudrate",
                    new Argument[]
                    {
						new Argument("CommunicationType", DataTypeIds.String),
                        new Argument("ComPort", DataTypeIds.Int32),
                        new Argument("Baudrate", DataTypeIds.Int32),
                        new Argument("ComProtocol", DataTypeIds.String),
                        new Argument("MonitorAddress", DataTypeIds.Int32),
                        new Argument("TcpUrl", DataTypeIds.String),
                        new Argument("ResponseTimeout", DataTypeIds.Int32),
					},
                    null,
					new MethodNodeExecuteable(new MethodHandler(Fix10xxBaudrateMethod)),
                    null
                ));

            // The child plugin gets the plugin's object node as parent, so its nodes sit beneath
            // "MonitorSearch".
            m_searchProgram = new SearchRS232MonitorProgramPlugin();
            m_searchProgram.CreateNodeStructure(datastore, nodeId);
        }

        /// <summary>
        /// Deletes only the recorded ids whose namespace equals m_memStore's, then drops those same
        /// ids from the list; ids in any other namespace stay recorded. The child plugin cleans up
        /// its own nodes afterwards.
        /// </summary>
        public void DeleteNodeStructurer( Opc.IDataStore datastore )
        {
            datastore.DeleteNodes(m_createdNodes.FindAll(elements => elements.Namespace == m_memStore.Namespace), true);
            m_createdNodes.RemoveAll(elementToRemove => elementToRemove.Namespace == m_memStore.Namespace);
            if( m_searchProgram != null )
            {
                m_searchProgram.DeleteNodeStructurer( datastore );
            }
        }
        #endregion

        #region Method Calls

        /// <summary>
        /// Requires exactly seven arguments. A conversion failure is reported with the same
        /// BadArgumentsMissing status as a wrong count. An ArgumentException from the baud-rate
        /// call maps to BadOutOfRange, and any other exception maps to BadInternalError.
        /// </summary>
        private Variant[] Fix10xxBaudrateMethod(Variant[] args)
		{
            if (args == null || args.Length != 7)
			{
				throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
			}

            string comType, comProtocol, tcpUrl;
            int comPort, baudrate, monitorAddr, timeout;

			try
			{
                comType = args[0].ToString(null);
                comPort = (int)args[1].ToInt32(null);
                baudrate = (int)args[2].ToInt32(null);
                comProtocol = args[3].ToString(null);
                monitorAddr = (int)args[4].ToInt32(null);
                tcpUrl = args[5].ToString(null);
                timeout = (int)args[6].ToInt32(null);
			}
			catch (Exception)
			{
				throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
			}
			try
			{
                // Returns null because the node declares no output arguments.
                MonitorSearch.Fix10xxBaudrate.FixBaudrate(comType, comPort, baudrate, comProtocol, monitorAddr, tcpUrl, timeout);
                return null;
			}
			catch (ArgumentException ex)
			{
				throw new OpcException("Argument error: " + ex.Message, StatusCodes.BadOutOfRange);
			}
			catch (Exception ex)
			{
				throw new OpcException("Error during function: " + ex.Message, StatusCodes.BadInternalError);
			}
		}

        /// <summary>
        /// Requires exactly four arguments: service, previous response list, scopes and timeout in
        /// milliseconds.
        /// </summary>
        private Variant[] SlpSearchMethod(Variant[] args)
		{
            if (args == null || args.Length != 4)
			{
				throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
			}

            string service, previousResponseList, scopes;
            int timeout;
			try
			{
                service = args[0].ToString(null);
                previousResponseList = args[1].ToString(null);
                scopes = args[2].ToString(null);
                timeout = args[3].ToInt32(null);
			}
			catch (Exception)
			{
				throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
			}
			try
			{
                // The first search joins multicast, and only a null or empty result triggers a
                // second search without it. Because previousResponseList is passed by ref,
                // responders recorded in the first search are carried into the second.
                string[] serviceList = FindServices(service, ref previousResponseList, scopes, timeout, true);
                if (serviceList == null || serviceList.Length == 0)
                {
                    Trace.WriteLine("Nothing found with traditional multicast search. Trying without");
                    serviceList = FindServices(service, ref previousResponseList, scopes, timeout, false);
                }

                // Output order matches the node's outputs: an array of "ip,url" strings, then the
                // updated response list.
                return new Variant[] { new Variant(serviceList), new Variant(previousResponseList) };
			}
			catch (Exception ex)
			{
				throw new OpcException("Error during function: " + ex.Message, StatusCodes.BadInternalError);
			}
		}

        /// <summary>
        /// Needs at least three arguments; when the fourth is absent the timeout stays at 1000 ms.
        /// </summary>
        private Variant[] SlpFindAttributesMethod(Variant[] args)
		{
            string url, ip, scopes;
			int timeout = 1000;
            if (args == null || args.Length < 3)
			{
				throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
			}

			try
			{
                url = args[0].ToString(null);
                ip = args[1].ToString(null);
                scopes = args[2].ToString(null);
                if (args.Length > 3)
                {
                    timeout = (int)args[3].ToInt32(null);
                }
			}
			catch (Exception)
			{
				throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
			}
			try
			{
                // Uses the same fallback as SlpSearchMethod: a null or empty attribute list from
                // the multicast attempt leads to a retry without joining multicast.
                string attributeReply = FindAttributes(url, ip, scopes, timeout, true);
                if (string.IsNullOrEmpty(attributeReply))
                {
                    Trace.WriteLine("Nothing found with traditional multicast search. Trying without");
                    attributeReply = FindAttributes(url, ip, scopes, timeout, false);
                }
                return new Variant[] { new Variant(attributeReply) };
			}
			catch (Exception ex)
			{
				throw new OpcException("Error during function: " + ex.Message, StatusCodes.BadInternalError);
			}
		}
        
        /// <summary>
        /// Binds the SLP client to the local address that GetAppropriateLocalIp picks for the
        /// target ip. Empty scopes become "DEFAULT" and a timeout of zero or less becomes 1000 ms
        /// before the query runs.
        /// </summary>
        private string FindAttributes( string url, string ip, string scopes, int timeout, bool join_multicast )
        {
            Slp.SlpClient scanner = new Slp.SlpClient(Slp.SlpClient.GetAppropriateLocalIp(ip), false, true, join_multicast);
            if (string.IsNullOrEmpty(scopes))
            {
                scopes = "DEFAULT";
            }

            if (timeout <= 0)
            {
                timeout = 1000;
            }

            Slp.SlpAttributeReply reply = scanner.FindAttributes(url, ip, scopes, timeout);

            scanner.Dispose();
            return reply.AttributeList;
        }

        /// <summary>
        /// Fills in defaults for empty service, response list and scopes and for a non-positive
        /// timeout. Returns null when no gateways exist; otherwise returns an array that may be
        /// empty.
        /// </summary>
        private string[] FindServices(string service, ref string previousResponseList, string scopes, int timeout, bool join_multicast=true )
        {
            if (string.IsNullOrEmpty(service))
            {
                service = "service:pchmonitor";
            }
            if (string.IsNullOrEmpty(previousResponseList))
            {
                previousResponseList = "";
            }
            if (string.IsNullOrEmpty(scopes))
            {
                scopes = "DEFAULT";
            }
            if (timeout <= 0)
            {
                timeout = 1000;
            }

            // Each pair holds a gateway as Key and, as Value, the local IP that the trace pairs
            // with it; the Value is what each client binds to.
            ICollection<KeyValuePair<string, string>> gateways = Slp.SlpClient.GetUniqueGatewayIps();

            Trace.WriteLine(string.Format("Finding services (SLP), \"{0}\", \"{1}\", {2}", service, previousResponseList, timeout));

            if (gateways == null || gateways.Count == 0)
            {
                Trace.WriteLine("No gateways found");
                return null;
            }

            foreach (KeyValuePair<string, string> kvp in gateways)
            {
                Trace.WriteLine("Gateway: " + kvp.Key + ", for ip: " + kvp.Value);
            }

            // One client per gateway entry; the index i keeps the array in the collection's
            // enumeration order.
            Slp.SlpClient[] slpTools = new Slp.SlpClient[gateways.Count];

            int i = 0;
            foreach (KeyValuePair<string, string> gateway in gateways)
            {
                slpTools[i++] = new Slp.SlpClient(gateway.Value, false, true, join_multicast);
            }

            // Tag gets its reply list before the handler is attached and the request sent, so a
            // reply that arrives early never finds a null Tag.
            foreach (Slp.SlpClient slpTool in slpTools)
            {
                slpTool.Tag = new List<KeyValuePair<string, Slp.SlpServiceReply>>();

                slpTool.DeviceFound += new Slp.SlpClient.DeviceFoundHandler(slp_DeviceFound);

                slpTool.SendFindServices(service, previousResponseList, scopes);

            }

            // Wait for replies:
            System.Threading.Thread.Sleep(timeout);

            // Merge the lists
            List<string> services = new List<string>();
            // Runs only after the sleep, so replies arriving later than the timeout are not
            // collected.
            foreach (Slp.SlpClient slpTool in slpTools)
            {
                List<KeyValuePair<string, Slp.SlpServiceReply>> listOfReponses = (List<KeyValuePair<string, Slp.SlpServiceReply>>)slpTool.Tag;
                // Locks the same list object that slp_DeviceFound locks, so the merge cannot read
                // it while a late reply is being added.
                using (TimedLock.Lock(listOfReponses))
                {

                    foreach (KeyValuePair<string, Slp.SlpServiceReply> reply in listOfReponses)
                    {
                        previousResponseList = previousResponseList + "," + reply.Key;
                        // A null UrlEntries is treated as empty. Each entry becomes
                        // "responderIp,url", so one responder with two URLs adds two strings.
                        foreach (Slp.SlpUrlEntry entry in reply.Value.UrlEntries ?? new Slp.SlpUrlEntry[0])
                        {
                            services.Add(reply.Key + "," + entry.Url);
                        }
                    }

                    // Runs once per client, so it removes the single leading comma left when the
                    // list started empty.
                    if (!String.IsNullOrEmpty(previousResponseList) && previousResponseList.StartsWith(","))
                    {
                        previousResponseList = previousResponseList.Substring(1);
                    }
                }
                // Each client is disposed only after its replies have been merged.
                slpTool.Dispose();
            }

            // Here an empty search yields an empty array, not null; the caller treats both as
            // nothing found.
            if (services.Count == 0)
            {
                Trace.WriteLine("Slp no responses");
            }
            return services.ToArray();
        }

        /// <summary>
        /// Invoked by an SLP client with itself as sender, so Tag holds the list set up in
        /// FindServices. Only SrvRply messages are stored, paired with the responder IP and cast to
        /// SlpServiceReply; all other types are only traced.
        /// </summary>
        private void slp_DeviceFound(Slp.SlpClient sender, string ip, Slp.SlpMessageType msg_type, object msg)
        {
            List<KeyValuePair<string, Slp.SlpServiceReply>> reply = (List<KeyValuePair<string, Slp.SlpServiceReply>>)sender.Tag;
            if (msg_type == Slp.SlpMessageType.SrvRply)
            {
                using (TimedLock lk = TimedLock.Lock(reply))
                {
                    reply.Add(new KeyValuePair<string, Slp.SlpServiceReply>(ip, (Slp.SlpServiceReply)msg));
                }
            }
            else
            {
                Trace.WriteLine("Unknown Slp message");
            }
        }

        /// <summary>
        /// Ignores its arguments and wraps the AvailablePorts value in a single output.
        /// </summary>
        private Variant[] GetComPortsMethod(Variant[] args)
		{
            return new Variant[] { new Variant(DRAVAVAN.ServerSettings.SerialCommunication.AvailablePorts) };
		}

        /// <summary>
        /// Tries the native lookup first and falls back to GetFtdiPortsWindows on any exception.
        /// Null or empty entries are dropped, and a null Variant is returned when nothing remains.
        /// </summary>
        private Variant[] GetUsbPortsMethod(Variant[] args)
        {
            string[] ports = null;
            try
            {
                ports = DRAVAVAN.Ftdi.GetFtdiPortsNative();
            }
            catch
            {
                ports = DRAVAVAN.Ftdi.GetFtdiPortsWindows();
            }

            if (ports == null) return new Variant[] { new Variant(null) };
            List<string> serialNumbers = new List<string>();
            foreach (string s in ports)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    serialNumbers.Add(s);
                }
            }

            if (serialNumbers.Count == 0)
                return new Variant[] { new Variant(null) };
            else
                return new Variant[] { new Variant(serialNumbers.ToArray()) };
        }

        /// <summary>
        /// Passes the URL and a cutoff five minutes before the current local time. A failed
        /// conversion of args[0] is not wrapped and propagates unchanged.
        /// </summary>
        private Variant[] GetInternetPortsMethod(Variant[] args)
		{
            if (args == null || args.Length != 1)
			{
				throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
			}

            string[] ports = DRAVAVAN.ServerSettings.AzurePort.GetPorts(args[0].ToString(null), DateTime.Now.AddMinutes(-5));
            return new Variant[] { new Variant(ports) };
		}

        /// <summary>
        /// Returns no output values for the declared Ports output.
        /// </summary>
        private Variant[] GetCanPortsMethod(Variant[] args)
		{
            return null;
		}

        /// <summary>
        /// A Version of 1 calls GetRemoteVersion1; any other value calls GetRemoteVersion0.
        /// Conversion or call failures are not wrapped in OpcException.
        /// </summary>
        private Variant[] HttpPingMethod(Variant[] args)
		{
            if (args == null || args.Length != 2)
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }

            string url = args[0].ToString(null);
            int version = args[1].ToInt32(null);

            DRAVAVAN.ServerSettings.SoapCommunication soap = new DRAVAVAN.ServerSettings.SoapCommunication(url, "root", "password", 1, 10000, 1000);
            // Timing starts after the SoapCommunication is constructed, so only the remote call is
            // measured. With TickCount 5000 before and 5120 after, ElapsedMs is 120.
            int start = System.Environment.TickCount;

            string reply="";
            if (version == 1)
            {
                reply = soap.GetRemoteVersion1();
            }
            else
            {
                reply = soap.GetRemoteVersion0();
            }

            int end = System.Environment.TickCount;

            return new Variant[] { new Variant(reply), new Variant(end - start) };
		}
        
        #endregion
    }
}

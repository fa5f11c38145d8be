/*
 * Publishes a "DataloggerUtilities" object with seven callable methods under the server object, in
 * the built-in memory datastore. Clients can ask driver datastores which commands they send for
 * given nodes, map a command back to node ids, fetch per-node decode arguments, and replay
 * recorded datalogger output through offline transports. Initialize must run first: it stores the
 * server and memory datastore that every later call uses, and Deinitialize removes the nodes it
 * created. Each *Method wrapper unpacks its Variant arguments, turns failures into OpcException
 * status codes and calls a private worker. Log data is handled in stages: the header text is
 * parsed into per-command protocol, address and request bytes, then each log entry is parsed and
 * each response is handed to the matching offline transport. ParseOutput then returns error
 * statuses for nodes whose command failed and reads the rest through the server datastore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Opc;
using Opc.Types;
using Opc.Utilities;
using DRAVAVAN;
using DRAVAVAN.ServerSettings;


namespace Opc.Plugin
{
    public class DataloggerUtilitiesPlugin : IPlugin, INodeStructureCreateable
    {
        /// <summary>
        /// Passed to WaitForConnection wherever a driver is still connecting; if the wait fails, a
        /// BadTimeout OpcException is thrown.
        /// </summary>
        private const int ConnectionTimeout = 30000;

        /// <summary>
        /// Datastore at key 1, set in Initialize; all nodes this plugin creates are placed here,
        /// and deletion filters on its namespace.
        /// </summary>
        private DataStoreMemory m_memStore;
        /// <summary>
        /// Ids of the object node and of every node returned by CreateMethodNode, kept so
        /// Deinitialize can delete them.
        /// </summary>
        private List<NodeId> m_createdNodes = new List<NodeId>();
        /// <summary>
        /// Gives access to the collection of datastores, keyed by namespace, that every worker
        /// searches for drivers and transports.
        /// </summary>
        private OpcTcpServer m_server;

        /// <summary>
        /// m_memStore is assigned before CreateNodeStructure runs, because node creation and
        /// deletion both use the field rather than a parameter.
        /// </summary>
        public void Initialize(OpcTcpServer server)
        {
            m_server = server;

            // If the store at key 1 is of another type, the as cast yields null, which is rejected
            // just below.
            m_memStore = server.DataStore.Datastores[(ushort)1] as DataStoreMemory;

            if (m_memStore == null)
            {
                throw new Exception("Couldn't find built-in memory datastore");
            }

            // The object is hung under the standard Server object node.
            CreateNodeStructure(m_memStore, new NodeId(ObjectIds.Server));
        }

        public void Deinitialize()
        {
            DeleteNodeStructurer(m_memStore);
        }

        /// <summary>
        /// Creates the root object node under parentNode, then seven method nodes beneath it, each
        /// bound to one private wrapper. Every returned id is recorded so the whole tree can be
        /// removed later.
        /// </summary>
        public void CreateNodeStructure(IDataStore datastore, NodeId parentNode)
        {
            NodeId rootNode = NodeStructureCreator.CreateObjectNode(m_memStore, parentNode, "DataloggerUtilities", new ObjectNodeExecuteable(this), ObjectTypeIds.BaseObjectType, null);
            m_createdNodes.Add(rootNode);
            // Input is an array of node ids. Outputs are the distinct hex command strings written
            // while reading those nodes, plus one string with all read bytes.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(m_memStore, rootNode, "GetCommand", new Argument[] {
                new Argument("Ids", DataTypeIds.NodeId, true) 
            }, new Argument[] { 
                new Argument("Commands", DataTypeIds.String, true),
                new Argument("Response", DataTypeIds.String)
            }, new MethodNodeExecuteable(GetCommandMethod), null));
            // Input is a single hex command string. Output is the node ids the matching driver
            // associates with it.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(m_memStore, rootNode, "GetNodeIds", new Argument[] { 
                new Argument("Command", DataTypeIds.String) 
            }, new Argument[] { 
                new Argument("Ids", DataTypeIds.NodeId, true)
            }, new MethodNodeExecuteable(GetNodeIdsMethod), null));
            // Outputs are five parallel arrays, index i describing Ids[i]; their order matches the
            // Variant array built in GetDecodeArgumentsMethod.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(m_memStore, rootNode, "GetDecodeArguments", new Argument[] {
                new Argument("Ids", DataTypeIds.NodeId, true)
            }, new Argument[] { 
                new Argument("Offset", DataTypeIds.Int32, true),
                new Argument("Length", DataTypeIds.Int32, true),
                new Argument("ArrayLength", DataTypeIds.Int32, true),
                new Argument("Bitmask", DataTypeIds.UInt32, true),
                new Argument("Datatype", DataTypeIds.String, true)
            }, new MethodNodeExecuteable(GetDecodeArgumentsMethod), null));
            // Takes the log body as text; ParseBinaryOutput below takes the same log as a byte
            // string. Both share one header format.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(m_memStore, rootNode, "ParseOutput", new Argument[] { 
                new Argument("Ids", DataTypeIds.NodeId, true),
                new Argument("LogOutput", DataTypeIds.String),
                new Argument("LogHeader", DataTypeIds.String)
            }, new Argument[] { 
                new Argument("Values", DataTypeIds.DataValue, true)
            }, new MethodNodeExecuteable(ParseOutputMethod), null));
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(m_memStore, rootNode, "ParseBinaryOutput", new Argument[] { 
                new Argument("Ids", DataTypeIds.NodeId, true),
                new Argument("LogOutput", DataTypeIds.ByteString),
                new Argument("LogHeader", DataTypeIds.String)
            }, new Argument[] { 
                new Argument("Values", DataTypeIds.DataValue, true)
            }, new MethodNodeExecuteable(ParseBinaryOutputMethod), null));
            // No output arguments, so the wrapper returns null; the call only feeds the log into
            // the offline transports.
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(m_memStore, rootNode, "LoadData", new Argument[] { 
                new Argument("LogOutput", DataTypeIds.String),
                new Argument("LogHeader", DataTypeIds.String)
            }, null, new MethodNodeExecuteable(LoadDataMethod), null));
            m_createdNodes.AddRange(NodeStructureCreator.CreateMethodNode(m_memStore, rootNode, "LoadBinaryData", new Argument[] { 
                new Argument("LogOutput", DataTypeIds.ByteString),
                new Argument("LogHeader", DataTypeIds.String)
            }, null, new MethodNodeExecuteable(LoadBinaryDataMethod), null));
        }

        /// <summary>
        /// Deletes only the recorded ids in the memory store's namespace, then drops those same ids
        /// from the list. Ids in any other namespace remain tracked.
        /// </summary>
        public void DeleteNodeStructurer(IDataStore datastore)
        {
            datastore.DeleteNodes(m_createdNodes.FindAll(delegate(NodeId elements)
            {
                return elements.Namespace == m_memStore.Namespace;
            }), true);
            m_createdNodes.RemoveAll(delegate(NodeId elementToRemove)
            {
                return elementToRemove.Namespace == m_memStore.Namespace;
            });
        }

        #region Method callers
        /// <summary>
        /// Two separate try blocks: a failed argument conversion reports BadArgumentsMissing. Any
        /// exception from the worker, including its BadTimeout OpcException, is replaced by
        /// BadInternalError.
        /// </summary>
        private Variant[] GetDecodeArgumentsMethod(Variant[] args)
        {
            if ((args == null) || (args.Length < 1))
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }
            NodeId[] ids;
            try
            {
                // A Variant holding anything but a NodeId array makes the cast throw, which is
                // reported as missing arguments.
                ids = (NodeId[])args[0].ConvertToObject();
            }
            catch (Exception) { throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing); }

            try
            {
                int[] offset, length, array_size;
                uint[] bitmask;
                string[] datatype;
                GetDecodeArguments(ids, out offset, out length, out array_size, out bitmask, out datatype);
                // The order must match the output arguments declared in CreateNodeStructure.
                return new Variant[] { 
                    new Variant(offset), 
                    new Variant(length), 
                    new Variant(array_size), 
                    new Variant(bitmask), 
                    new Variant(datatype)  
                };
            }
            catch (Exception) { throw new OpcException("Error during function", StatusCodes.BadInternalError); }
        }

        /// <summary>
        /// Fills parallel arrays sized to ids, with slot i for ids[i]. The node id's namespace is
        /// the key for its datastore. The first id without a driver datastore, or whose driver
        /// times out connecting, aborts the whole call, and partly filled arrays are discarded.
        /// </summary>
        private void GetDecodeArguments(NodeId[] ids, out int[] offset, out int[] length, out int[] array_size, out uint[] bitmask, out string[] datatype)
        {
            offset = new int[ids.Length];
            length = new int[ids.Length];
            array_size = new int[ids.Length];
            bitmask = new uint[ids.Length];
            datatype = new string[ids.Length];

            for(int i =0; i < ids.Length; i++)
            {
                IDataStore store;
                if (!m_server.DataStore.Datastores.TryGetValue(ids[i].Namespace, out store))
                {
                    throw new Exception("Couldn't find datastore for " + ids[i]);
                }
                if(!(store is IDriverDataStore))
                {
                    throw new Exception("Datastore for " + ids[i] + " is not a driver");
                }
                IDriverDataStore driver = (IDriverDataStore)store;

                // Waits only while a connect procedure is running; a connected or idle driver is
                // queried at once.
                if(driver.ConnectProcedureIsRunning)
                {
                    if (!driver.WaitForConnection(ConnectionTimeout))
                    {
                        throw new OpcException("Connection Timeout", StatusCodes.BadTimeout);
                    }
                }

                driver.GetDecodeArgument(ids[i],
                    out offset[i],
                    out length[i],
                    out array_size[i],
                    out bitmask[i],
                    out datatype[i]);
            }
        }

        /// <summary>
        /// Same argument and error handling as GetDecodeArgumentsMethod. Commands and response come
        /// from the traffic captured in GetCommands.
        /// </summary>
        private Variant[] GetCommandMethod(Variant[] args)
        {
            if ((args == null) || (args.Length < 1))
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }
            NodeId[] ids;
            try
            {
                ids = (NodeId[])args[0].ConvertToObject();
            }
            catch (Exception) { throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing); }

            try
            {
                string[] commands;
                string response;
                GetCommands(ids, out commands, out response);
                return new Variant[] { 
                    new Variant(commands), 
                    new Variant(response)
                };
            }
            catch (Exception) { throw new OpcException("Error during function", StatusCodes.BadInternalError); }
        }

        /// <summary>
        /// Unlike the other wrappers, this one appends the inner exception message to the
        /// BadInternalError text. The more specific status codes thrown by GetNodeIds are still
        /// replaced.
        /// </summary>
        private Variant[] GetNodeIdsMethod(Variant[] args)
        {
            if ((args == null) || (args.Length < 1))
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }
            string command;
            try
            {
                command = (string)args[0].ConvertToObject();
            }
            catch (Exception) { throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing); }

            try
            {
                return new Variant[] { 
                    new Variant(GetNodeIds(command))
                };
            }
            catch (Exception e) { throw new OpcException("Error during function: " + e.Message, StatusCodes.BadInternalError); }
        }

        /// <summary>
        /// Needs all three arguments: node ids, log text and header text. Both strings are
        /// converted with a null format provider.
        /// </summary>
        private Variant[] ParseOutputMethod(Variant[] args)
        {
            if ((args == null) || (args.Length < 3))
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }
            NodeId[] ids;
            String log_output, log_header;
            try
            {
                ids = (NodeId[])args[0].ConvertToObject();
                log_output = args[1].ToString((IFormatProvider)null);
                log_header = args[2].ToString((IFormatProvider)null);
            }
            catch (Exception) { throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing); }

            try
            {
                return new Variant[] { 
                    new Variant(ParseOutput(ids, log_output, log_header))
                };
            }
            catch (Exception e)
            {
                // The inner message is traced before being wrapped, because the OpcException sent
                // back carries only a generic text.
                Trace.TraceError("Error in ParseOutputMethods: " + e.Message);
                throw new OpcException("Error during function", StatusCodes.BadInternalError);
            }
        }

        /// <summary>
        /// Same as ParseOutputMethod, except that the log body arrives as a ByteString and its byte
        /// array is passed to the byte overload of ParseOutput.
        /// </summary>
        private Variant[] ParseBinaryOutputMethod(Variant[] args)
        {
            if ((args == null) || (args.Length < 3))
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }
            NodeId[] ids;
            byte[] log_output;
            string log_header;
            try
            {
                ids = (NodeId[])args[0].ConvertToObject();
                log_output = args[1].ToByteString().String;
                log_header = args[2].ToString((IFormatProvider)null);
            }
            catch (Exception) { throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing); }

            try
            {
                return new Variant[] { 
                    new Variant(ParseOutput(ids, log_output, log_header))
                };
            }
            catch (Exception e)
            {
                Trace.TraceError("Error in ParseOutputMethods: " + e.Message);
                throw new OpcException("Error during function", StatusCodes.BadInternalError);
            }
        }

        /// <summary>
        /// The list returned by LoadData is discarded; the effect of the call lies entirely in the
        /// responses the offline transports assimilate.
        /// </summary>
        private Variant[] LoadDataMethod(Variant[] args)
        {
            if ((args == null) || (args.Length < 2))
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }
            string log_output, log_header;
            try
            {
                log_output = args[0].ToString((IFormatProvider)null);
                log_header = args[1].ToString((IFormatProvider)null);
            }
            catch (Exception) { throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing); }

            try
            {   
                LoadData(log_output, log_header);
            }
            catch (Exception) { throw new OpcException("Error during function", StatusCodes.BadInternalError); }
            return null;
        }

        /// <summary>
        /// Byte-string variant of LoadDataMethod, with the log body taken from args[0] as raw
        /// bytes.
        /// </summary>
        private Variant[] LoadBinaryDataMethod(Variant[] args)
        {
            if ((args == null) || (args.Length < 2))
            {
                throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing);
            }
            byte[] log_output;
            string log_header;
            try
            {
                log_output = args[0].ToByteString().String;
                log_header = args[1].ToString((IFormatProvider)null);
            }
            catch (Exception) { throw new OpcException("Not enough arguments", StatusCodes.BadArgumentsMissing); }

            try
            {
                LoadData(log_output, log_header);
            }
            catch (Exception) { throw new OpcException("Error during function", StatusCodes.BadInternalError); }
            return null;
        }
        #endregion

        #region Methods
        /// <summary>
        /// One assimilated response: the request bytes from the log header, a copy of the response,
        /// the transport that took it, and the entry time. It is a class holding a struct copy, so
        /// edits to Command affect only this object.
        /// </summary>
        private class DataloggerParsedOutput
        {
            public byte[] Header;
            public DataloggerOutputCommand Command;
            public IOfflineTransport Transport;
            public DateTime Time;

            public DataloggerParsedOutput(byte[] header, DataloggerOutputCommand cmd, IOfflineTransport transport, DateTime time)
            {
                Header = header;
                Command = cmd;
                Transport = transport;
                Time = time;
            }
        }

        /// <summary>
        /// Used both for the parsed header, where Response[i].Data holds request bytes, and for
        /// each log entry, where it holds response bytes. Response indices line up with the
        /// header's command order.
        /// </summary>
        private struct DataloggerOutput
        {
            public int Status;
            public DateTime Time;
            public DataloggerOutputCommand[] Response;
        }

        /// <summary>
        /// Status 0 means no error. A nonzero value is a parser error code, or -1 after an
        /// assimilation failure.
        /// </summary>
        private struct DataloggerOutputCommand
        {
            public int Status;
            public byte[] Data;
            public LogOutputParser.ProtocolTypes Protocol;
            public int MonitorAddress;
        }

        /// <summary>
        /// Returns the first driver datastore whose configured protocol string equals the enum name
        /// and whose monitor address equals addr, or null if none matches. Every connecting driver
        /// reached before the match is waited for, so an unrelated slow driver can cause a timeout.
        /// </summary>
        private IDriverDataStore FindDeviceDriver(LogOutputParser.ProtocolTypes protocol, byte addr)
        {
            foreach (IDataStore store in m_server.DataStore.Datastores.Values)
            {
                IDriverDataStore driver = store as IDriverDataStore;
                if (driver != null)
                {
                    if(driver.ConnectProcedureIsRunning)
                    {
                        if (!driver.WaitForConnection(ConnectionTimeout))
                        {
                            throw new OpcException("Connection Timeout", StatusCodes.BadTimeout);
                        }
                    }
                    if (driver.MonitorConfiguration.ComProtocol == protocol.ToString() &&
                        driver.MonitorConfiguration.MonitorAddress == addr)
                        return driver;
                }
            }
            return null;
        }

        /// <summary>
        /// The command is a hex string. The protocol and slave address are read from it to pick the
        /// driver, and the driver receives the command's decoded bytes. Example: an unrecognised
        /// command fails with BadNotSupported before any driver is searched.
        /// </summary>
        private NodeId[] GetNodeIds(string command)
        {
            LogOutputParser.ProtocolTypes protocol = LogOutputParser.FindProtocol(command);
            if (protocol == LogOutputParser.ProtocolTypes.Undefined)
                throw new OpcException("Couldn't identify protocol", StatusCodes.BadNotSupported);
            byte address = LogOutputParser.FindSlaveAddress(command, protocol);

            IDriverDataStore driver = FindDeviceDriver(protocol, address);
            if(driver == null){
                throw new OpcException("No driver match", StatusCodes.BadInvalidArgument);
            }
            return driver.GetNodeIds(LogOutputParser.ConvertHex(command));
        }

        /// <summary>
        /// Captures traffic by attaching handlers to the base transports of the ids' drivers and
        /// then reading every id's Value through the server datastore. Each write is stored once as
        /// an uppercase hex string, and every read is appended to one response string in arrival
        /// order.
        /// </summary>
        private void GetCommands(NodeId[] ids, out string[] commands, out string response)
        {
            IList<IOpcTransport> transports = GetAllTransports(ids);
            HashSet<string> tmp_commands = new HashSet<string>();
            // Converts only the bytes from offset to offset+length-1. For example, bytes 0x01 and
            // 0xA3 become "01A3"; a zero-length write is ignored.
            DataEventHandler before_write = new DataEventHandler(delegate(IOpcTransport sender, byte[] data, int offset, int length)
            {
                if (length > 0)
                {
                    string str = "";
                    for (int i = offset; i < offset + length; i++)
                    {
                        str += data[i].ToString("X2");
                    }
                    if (!tmp_commands.Contains(str))
                        tmp_commands.Add(str);
                }
            });
            StringBuilder tmp_response = new StringBuilder();
            // Reads are concatenated with no separator, so boundaries between separate responses
            // are not kept in the result.
            DataEventHandler after_read = new DataEventHandler(delegate(IOpcTransport sender, byte[] data, int offset, int length)
            {
                if (length > 0)
                {
                    string str = "";
                    for (int i = offset; i < offset + length; i++)
                    {
                        str += data[i].ToString("X2");
                    }
                    tmp_response.Append(str);
                }
            });
            // GetAllTransports removes duplicates, so each handler is attached once per transport;
            // a duplicate would record every read twice.
            foreach (IOpcTransport transport in transports)
            {
                transport.BeforeWrite += before_write;
                transport.AfterRead += after_read;
            }
            try
            {
                LinkedList<DataValueEx> nodes = new LinkedList<DataValueEx>();
                foreach (var node_id in ids)
                {
                    // Values start empty with a Good status and a minimum timestamp; the read
                    // below fills them and triggers the traffic.
                    nodes.AddLast(new DataValueEx(node_id, AttributeIds.Value, null, StatusCodes.Good, DateTime.MinValue));
                }
                m_server.DataStore.ReadNodeAttributes(nodes, 0);
            }
            finally
            {
                // Runs even if the read throws, so no handler stays attached to a transport after
                // this call.
                foreach (IOpcTransport transport in transports)
                {
                    transport.BeforeWrite -= before_write;
                    transport.AfterRead -= after_read;
                }
            }
            // Command order follows the set's enumeration, which is not guaranteed to match the
            // order of sending.
            commands = new string[tmp_commands.Count];
            tmp_commands.CopyTo(commands);
            response = tmp_response.ToString();
        }

        /// <summary>
        /// Parses the log output from the log parser and returns it
        /// </summary>
        private static IList<DataloggerOutput> ParseLogOutput(LogOutputParser parser, DataloggerOutput header)
        {
            // The parser must already have been built with the header. For each entry, the
            // protocol and address come from header.Response[i], so an entry with more responses
            // than the header has commands would index past the header array.
            List<DataloggerOutput> output = new List<DataloggerOutput>();
            parser.Open();
            while (parser.ReadNextEntry())
            {
                DataloggerOutput entry = new DataloggerOutput();
                entry.Time = parser.Current.Time;
                // A global error only sets the entry's status; its individual responses are still
                // processed.
                if (parser.Current.Error != null)
                {
                    Trace.TraceWarning("Global error in datalogger output: " + parser.Current.Error.ErrorCode + " - " + parser.Current.Error.Message);
                    entry.Status = (int)parser.Current.Error.ErrorCode;
                }
                // parse response message
                entry.Response = new DataloggerOutputCommand[parser.Current.Responses.Length];
                for (int i = 0; i < entry.Response.Length; i++)
                {
                    entry.Response[i].Protocol = header.Response[i].Protocol;
                    entry.Response[i].MonitorAddress = header.Response[i].MonitorAddress;
                    // A failed response keeps Data null and carries only the error code; a good
                    // one keeps Status 0 and its bytes.
                    if (parser.Current.ResponseErrors[i] != null)
                    {
                        entry.Response[i].Status = (int)parser.Current.ResponseErrors[i].ErrorCode;
                    }
                    else
                    {
                        entry.Response[i].Data = parser.Current.Responses[i];
                    }
                }
                output.Add(entry);
            }
            return output;
        }

        /// <summary>
        /// Builds one command per header line with its protocol, slave address and request bytes.
        /// The parser's Header is handed out through parser_header before the using block disposes
        /// the parser, because the log parsers need it.
        /// </summary>
        private static DataloggerOutput ParseLogHeader(string header, out LogOutputParser.LogHeader parser_header)
        {
            using (LogOutputParser parser = new LogOutputParser(header, true))
            {
                parser.Open();
                DataloggerOutput output = new DataloggerOutput();
                output.Response = new DataloggerOutputCommand[parser.Header.Commands.Length];
                for (int i = 0; i < output.Response.Length; i++)
                {
                    output.Response[i].Protocol = LogOutputParser.FindProtocol(parser.Header.Commands[i]);
                    output.Response[i].MonitorAddress = LogOutputParser.FindSlaveAddress(parser.Header.Commands[i]);
                    output.Response[i].Data = LogOutputParser.ConvertHex(parser.Header.Commands[i]);
                }
                parser_header = parser.Header;
                return output;
            }
        }

        /// <summary>
        /// Assimilates the parsed output into the matching offline transports
        /// </summary>
        private IList<DataloggerParsedOutput> AssimilateOutput(DataloggerOutput parsed_output, DataloggerOutput header)
        {
            List<DataloggerParsedOutput> output = new List<DataloggerParsedOutput>();
            IList<IOpcTransport> transports = GetAllTransports();

            if (parsed_output.Response != null)
            {
                for (int i = 0; i < parsed_output.Response.Length; i++)
                {
                    DataloggerOutputCommand response = parsed_output.Response[i]; 
                    foreach (IOpcTransport o_trans in transports)
                    {
                        // find correct handler
                        IOfflineTransport trans = o_trans as IOfflineTransport;
                        if (trans != null && trans.MonitorAddress == response.MonitorAddress &&
                            trans.ProtocolType == response.Protocol.ToString())
                        {
                            // && binds tighter than ||, so a response qualifies if it has bytes or
                            // a nonzero status. Example: Data null and Status -14 still qualifies,
                            // and is passed on with null data.
                            if (response.Data != null && response.Data.Length > 0 || response.Status != 0)
                            {
                                if(!trans.AssimilateResponse(parsed_output.Time, header.Response[i].Data, response.Data, response.Status))
                                {
                                    DataloggerParsedOutput failed = new DataloggerParsedOutput(header.Response[i].Data, response, trans, parsed_output.Time);
                                    // Changes only the copy held by failed, which ParseOutput maps
                                    // to BadDataLost.
                                    failed.Command.Status = -1;
                                    output.Add(failed);
                                    break;
                                }
                                output.Add(new DataloggerParsedOutput(header.Response[i].Data, response, trans, parsed_output.Time));
                                break;
                            }
                        }
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Follows BaseTransport through any chain of facades to the innermost transport, so
        /// drivers sharing one underlying transport compare equal when duplicates are removed.
        /// </summary>
        private IOpcTransport GetBaseTransport(IOpcTransport transport)
        {
            if (transport is IOpcFacadeTransport)
                return GetBaseTransport(((IOpcFacadeTransport)transport).BaseTransport);
            return transport;
        }

        /// <summary>
        /// Collects the base transport of every driver datastore, without duplicates. Unlike the
        /// overload for ids, it does not wait for connecting drivers.
        /// </summary>
        private IList<IOpcTransport> GetAllTransports()
        {
            var list = new List<IOpcTransport>();
            foreach (IDataStore store in m_server.DataStore.Datastores.Values)
            {
                if (store is IDriverDataStore)
                {
                    IDriverDataStore driver = (IDriverDataStore)store;
                    IOpcTransport transport = GetBaseTransport(driver.Transport);
                    if(!list.Contains(transport))
                        list.Add(transport);
                }
            }
            return list;
        }

        /// <summary>
        /// Same lookups and connection wait as GetDecodeArguments. The result holds the distinct
        /// base transports that reading these ids will use.
        /// </summary>
        private IList<IOpcTransport> GetAllTransports(NodeId[] ids)
        {
            var list = new List<IOpcTransport>();
            for(int i = 0; i < ids.Length; i++)
            {
                IDataStore store;
                if (!m_server.DataStore.Datastores.TryGetValue(ids[i].Namespace, out store))
                {
                    throw new Exception("Couldn't find datastore for " + ids[i]);
                }
                if(!(store is IDriverDataStore))
                {
                    throw new Exception("Datastore for " + ids[i] + " is not a driver");
                }
                IDriverDataStore driver = (IDriverDataStore)store;
                if(driver.ConnectProcedureIsRunning)
                {
                    if (!driver.WaitForConnection(ConnectionTimeout))
                    {
                        throw new OpcException("Connection Timeout", StatusCodes.BadTimeout);
                    }
                }

                IOpcTransport transport = GetBaseTransport(driver.Transport);
                if (!list.Contains(transport))
                    list.Add(transport);
            }
            return list;
        }

        /// <summary>
        /// Returns the key of the first driver datastore whose namespace occurs among the ids and
        /// whose monitor address matches, or -1 if none does.
        /// </summary>
        private int GetNamespace(int monitor_address, LogOutputParser.ProtocolTypes protocol, NodeId[] ids)
        {
             HashSet<int> namespaces = new HashSet<int>();
             foreach (NodeId id in ids)
             {
                 namespaces.Add(id.Namespace);
             }

            // find correct datastore
            foreach (KeyValuePair<ushort, IDataStore> kvPair in m_server.DataStore.Datastores)
            {
                if (kvPair.Value is IDriverDataStore && namespaces.Contains(kvPair.Value.Namespace))
                {
                    IDriverDataStore driver = (IDriverDataStore)kvPair.Value;
                    if (driver.MonitorConfiguration.MonitorAddress == monitor_address)
                    {
                        return kvPair.Key;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// The header has to be parsed first, because the log parser is built from parser_header.
        /// The entries are fully collected into a list before the parser is disposed.
        /// </summary>
        private IList<DataloggerParsedOutput> LoadData(string log_output, string header_section)
        {
            LogOutputParser.LogHeader parser_header;
            var header = ParseLogHeader(header_section, out parser_header);
            using (LogOutputParser parser = new LogOutputParser(log_output, parser_header))
            {
                var parsed_header = ParseLogOutput(parser, header);
                return LoadData(parsed_header, header);
            }
        }

        /// <summary>
        /// Same path as the text overload, except that the parser is built over the raw log bytes.
        /// </summary>
        private IList<DataloggerParsedOutput> LoadData(byte[] log_output, string header_section)
        {
            LogOutputParser.LogHeader parser_header;
            var header = ParseLogHeader(header_section, out parser_header);
            using (LogOutputParser parser = new LogOutputParser(log_output, parser_header))
            {
                var parsed_header = ParseLogOutput(parser, header);
                return LoadData(parsed_header, header);
            }
        }

        /// <summary>
        /// Assimilates the entries in log order and concatenates their results, so the returned
        /// list follows log order.
        /// </summary>
        private IList<DataloggerParsedOutput> LoadData(IList<DataloggerOutput> parsed_output, DataloggerOutput header)
        {
            List<DataloggerParsedOutput> output = new List<DataloggerParsedOutput>();
            // parse output
            foreach (DataloggerOutput entry in parsed_output)
            {
                output.AddRange(AssimilateOutput(entry, header));
            }
            return output;
        }

        /// <summary>
        /// Feeds the log through the offline transports, then builds one value per requested id
        /// from the result.
        /// </summary>
        private DataValue[] ParseOutput(NodeId[] ids, string log_output, string header_section)
        {
            var parsed_output = LoadData(log_output, header_section);

            // parse output
            return ParseOutput(ids, parsed_output);
        }

        private DataValue[] ParseOutput(NodeId[] ids, byte[] log_output, string header_section)
        {
            var parsed_output = LoadData(log_output, header_section);

            // parse output
            return ParseOutput(ids, parsed_output);
        }

        /// <summary>
        /// Builds one value per id. A failed response is mapped back to node ids through its
        /// request bytes: -14 or -18 become BadTimeout, -1 becomes BadDataLost, and any other
        /// nonzero code becomes BadDeviceFailure. Only requested ids are updated, and a later
        /// failure overwrites an earlier one. The output follows the order of ids.
        /// </summary>
        private DataValue[] ParseOutput(NodeId[] ids, IList<DataloggerParsedOutput> parsed_output)
        {

            // create dictionary of results
            Dictionary<NodeId, DataValueEx> results = new Dictionary<NodeId, DataValueEx>();
            HashSet<DataValueEx> no_status_set = new HashSet<DataValueEx>();
            foreach (NodeId id in ids)
            {
                DataValueEx value = new DataValueEx(id, AttributeIds.Value, null, StatusCodes.Good, DateTime.MinValue);
                no_status_set.Add(value);
                try
                {
                    // Dictionary.Add throws on a repeated key, so duplicate ids in the input abort
                    // the call.
                    results.Add(id, value);
                }
                catch (Exception e)
                {
                    throw new Exception("Double node input - Bad!", e);
                }
            }
            // Add Nodes to result set
            HashSet<DataValueEx> status_set = new HashSet<DataValueEx>();
            foreach (DataloggerParsedOutput response in parsed_output)
            {
                if (response.Command.Status != 0)
                {
                    // The request bytes are turned back into a hex string for GetNodeIds, which
                    // throws if no driver matches and so aborts the whole call.
                    foreach (NodeId id in GetNodeIds(LogOutputParser.ConvertBytes(response.Header)))
                    {
                        StatusCodes status = StatusCodes.BadDeviceFailure;
                        if (response.Command.Status == -14 || response.Command.Status == -18)
                        {
                            status = StatusCodes.BadTimeout;
                        }
                        else if (response.Command.Status == -1)
                        {
                            status = StatusCodes.BadDataLost;
                        }
                        DataValueEx val;
                        if (results.TryGetValue(id, out val))
                        {
                            val.StatusCode = status;
                            val.SourceTimestamp = response.Time;
                            val.ServerTimestamp = DateTime.UtcNow;
                            status_set.Add(val);
                        }
                    }
                }
            }
            // Leaves only the values that got no error status, so those alone are read and the
            // error statuses are not overwritten.
            no_status_set.ExceptWith(status_set);


            // All remaining values are read in one call, after every response has been assimilated
            // into its transport.
            m_server.DataStore.ReadNodeAttributes(no_status_set, 0);

            // convert to array
            DataValue[] output = new DataValue[results.Count];
            int idx = 0;
            foreach (NodeId id in ids)
            {
                DataValueEx val;
                if (results.TryGetValue(id, out val))
                {
                    output[idx++] = val;
                }
                else
                {
                    throw new Exception("NodeId cannot be found .. UNTRUE!!!");
                }
            }
            return output;
        }

        #endregion
    }
}

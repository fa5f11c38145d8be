/*
 * Tests the transport and binary encoding layers below the client. One test sends a request over a
 * loopback socket to a bare listener thread and checks the reply. Others round-trip nested
 * structures, extension objects and variants and check their byte layout. DecodeBody reads the
 * encoding-id NodeId that starts a message body and dispatches the rest on its numeric value. The
 * last test corrupts an array count to show the decoder stops with an exception at the end of the
 * stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using Opc;
using Opc.Serializing;
using Opc.Types;
using Xunit;

namespace Tests.Opc
{
    public class StackTests
    {
        /// <summary>
        /// Binding port 0 lets the OS choose an unused port; the listener is stopped at once so the
        /// caller can bind that port itself. The Opc and Trainer tests both use this.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A message body is an encoding-id NodeId followed by the structure. The offset moves past
        /// the NodeId so Decode starts on the structure, and the id must be numeric for the cast to
        /// NodeIds.
        /// </summary>
        static object DecodeBody(OpcBaseProtocol.Message message)
        {
            int offset = message.Offset;
            NodeId typeId = Serialize.DecodeNodeId(message.SerializedData, ref offset);
            return Serialize.Decode((NodeIds)typeId.Numeric, message.SerializedData, ref offset);
        }

        [Fact]
        public void RequestGoesOverLoopbackToListenerAndResponseComesBack()
        {
            int port = FreePort();
            OpcListener listener = OpcBaseProtocol.CreateListener(port);
            try
            {
                // The server side runs on its own thread because ConnectToClient and
                // ReceiveMessage block until the client on this thread acts.
                Thread server = new Thread(() =>
                {
                    OpcSession peer = new OpcSession() { RecieveBufferSize = 65535, TransmitBufferSize = 65535 };
                    byte[] buffer = new byte[65535];
                    OpcBaseProtocol.ConnectToClient(listener, ref peer, buffer);
                    OpcBaseProtocol.Message request = new OpcBaseProtocol.Message();
                    // Waits up to 5000 ms for one message from the client.
                    OpcBaseProtocol.ReceiveMessage(peer, ref request, buffer, 0, 5000);
                    ReadRequest read = (ReadRequest)DecodeBody(request);
                    ReadResponse response = new ReadResponse();
                    // Echoing the request handle and answering with the requested node's numeric
                    // id lets the client check that the reply belongs to this request.
                    response.ResponseHeader = new ResponseHeader() { RequestHandle = read.RequestHeader.RequestHandle };
                    response.Results = new DataValue[] { new DataValue(new Variant(read.NodesToRead[0].NodeId.Numeric)) };
                    // request.RequestId is sent back so the client can check it against the 42 it
                    // sent.
                    OpcBaseProtocol.TransmitMessage(peer, response, request.RequestId, new byte[65535], 0);
                });
                // A background thread can't keep the test process alive if it stays blocked.
                server.IsBackground = true;
                server.Start();

                OpcSession session = new OpcSession() { TargetUrl = "opc.tcp://127.0.0.1:" + port, Port = port, RecieveBufferSize = 65535, TransmitBufferSize = 65535 };
                Assert.True(OpcBaseProtocol.ConnectToServer(ref session, new byte[8192]));
                ReadRequest sent = new ReadRequest();
                sent.RequestHeader = new RequestHeader() { RequestHandle = 7 };
                sent.NodesToRead = new ReadValueId[] { new ReadValueId() { NodeId = new NodeId(NodeIds.Server_ServerStatus_State), AttributeId = (uint)AttributeIds.Value } };
                // 42 is the message's request id, separate from the request handle 7 inside the
                // header; the asserts check that both come back.
                Assert.True(OpcBaseProtocol.TransmitMessage(session, sent, 42));

                OpcBaseProtocol.Message reply = new OpcBaseProtocol.Message();
                Assert.True(OpcBaseProtocol.ReceiveFullMessage(session, ref reply, new MemoryStream(), 5000, new MemoryStream()));
                ReadResponse received = (ReadResponse)DecodeBody(reply);

                Assert.Equal(42u, reply.RequestId);
                Assert.Equal(7u, received.ResponseHeader.RequestHandle);
                Assert.Equal((int)NodeIds.Server_ServerStatus_State, received.Results[0].Value.ConvertToObject());
                // Join confirms the server thread finished its send rather than staying blocked.
                Assert.True(server.Join(5000));
                OpcBaseProtocol.Disconnect(session);
            }
            finally
            {
                // Runs even when an assert fails, so the listener on the port is torn down in
                // every case.
                OpcBaseProtocol.DestroyListener(listener);
            }
        }

        [Fact]
        public void NestedRequestDecodesByItsEncodingId()
        {
            // The filter sits in an ExtensionObject inside an array element, so decoding must
            // follow nested encoding ids to rebuild it.
            MonitoringParameters parameters = new MonitoringParameters() { ClientHandle = 3, QueueSize = 5, SamplingInterval = 250 };
            parameters.Filter = new ExtensionObject(new DataChangeFilter() { Trigger = DataChangeTrigger.StatusValueTimestamp });
            CreateMonitoredItemsRequest request = new CreateMonitoredItemsRequest() { SubscriptionId = 9 };
            request.ItemsToCreate = new MonitoredItemCreateRequest[]
            {
                new MonitoredItemCreateRequest() { ItemToMonitor = new ReadValueId() { NodeId = new NodeId("Monitor.Speed", 2), AttributeId = 13 }, RequestedParameters = parameters }
            };

            MemoryStream stream = new MemoryStream();
            Serialize.Encode(request.BinaryEncodingId, request, stream);
            stream.Position = 0;
            CreateMonitoredItemsRequest decoded = (CreateMonitoredItemsRequest)Serialize.Decode(NodeIds.CreateMonitoredItemsRequest_Encoding_DefaultBinary, stream);

            // Position equal to Length shows the decoder consumed exactly the bytes that were
            // written.
            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal(9u, decoded.SubscriptionId);
            MonitoredItemCreateRequest item = decoded.ItemsToCreate[0];
            Assert.Equal(new NodeId("Monitor.Speed", 2), item.ItemToMonitor.NodeId);
            Assert.Equal(250.0, item.RequestedParameters.SamplingInterval);
            Assert.Equal(DataChangeTrigger.StatusValueTimestamp, ((DataChangeFilter)item.RequestedParameters.Filter.GetObject()).Trigger);
        }

        [Fact]
        public void StructuresEncodeInTheirStandardForm()
        {
            // DeleteEventDetails: the node, then a counted list of event ids
            DeleteEventDetails delete = new DeleteEventDetails() { NodeId = new NodeId(1, 0), EventIds = new ByteString[] { new byte[] { 1 }, new byte[] { 2, 3 } } };
            MemoryStream stream = new MemoryStream();
            Serialize.Encode(delete.BinaryEncodingId, delete, stream);
            // NodeId(1,0) takes the two-byte binary form, so the int32 count of EventIds starts at
            // byte 2 and reads 2.
            Assert.Equal(2, BitConverter.ToInt32(stream.ToArray(), 2));
            stream.Position = 0;
            Assert.Equal(new byte[] { 2, 3 }, ((DeleteEventDetails)Serialize.Decode(NodeIds.DeleteEventDetails_Encoding_DefaultBinary, stream)).EventIds[1].String);

            // an extension object names the structure's encoding, so it decodes back
            stream = new MemoryStream();
            // The extension object writes the type's encoding id ahead of the body, which lets
            // DecodeExtensionObject pick the type without being told.
            Serialize.EncodeExtensionObject(new ExtensionObject(new SamplingIntervalDiagnosticsDataType() { SamplingInterval = 250, MonitoredItemCount = 3 }), stream);
            stream.Position = 0;
            Assert.Equal(3u, ((SamplingIntervalDiagnosticsDataType)Serialize.DecodeExtensionObject(stream).GetObject()).MonitoredItemCount);

            // an extension object holding raw bytes encodes them again after its XML form is read back
            XmlSerializer xml = new XmlSerializer(typeof(Variant));
            StringWriter text = new StringWriter();
            // The body is raw bytes tagged only with the Structure data type, so it goes through
            // XML as bytes rather than as a known type.
            xml.Serialize(text, new Variant(new ExtensionObject((ByteString)new byte[] { 7, 8 }, new ExpandedNodeId(new NodeId(DataTypeIds.Structure)))));
            stream = new MemoryStream();
            Serialize.EncodeVariant((Variant)xml.Deserialize(new StringReader(text.ToString())), stream);
            byte[] encoded = stream.ToArray();
            // The last six bytes are the ByteString: an int32 length 2 in little-endian, then
            // bytes 7 and 8, unchanged after the XML round trip.
            Assert.Equal(new byte[] { 2, 0, 0, 0, 7, 8 }, encoded.Skip(encoded.Length - 6));
        }

        [Fact]
        public void ArrayLengthBeyondTheStreamThrows()
        {
            MemoryStream stream = new MemoryStream();
            // An empty array encodes as a count of 0.
            Serialize.Encode(NodeIds.ReadRequest_Encoding_DefaultBinary, new ReadRequest() { NodesToRead = new ReadValueId[0] }, stream);
            // the request ends with the element count of NodesToRead: claim 1000 elements
            byte[] data = stream.ToArray();
            BitConverter.GetBytes(1000).CopyTo(data, data.Length - 4);

            // 1000 ReadValueIds can't be read from no remaining bytes, so decoding reaches the end
            // of the stream and throws EndOfStreamException.
            Assert.Throws<EndOfStreamException>(() => Serialize.Decode(NodeIds.ReadRequest_Encoding_DefaultBinary, new MemoryStream(data)));
        }
    }
}

/*
 * Runs OPC UA services against one server over opc.tcp. Connect opens the transport through
 * OpcBaseProtocol and then the secure channel, and CreateSession and ActivateSession obtain and
 * use the authentication token. Every service then builds its request and hands it to Request,
 * which stamps a header, sends the request in chunks through Transmit and waits in Receive for the
 * reply with the same request id. The session, the request counter and the pending publish
 * acknowledgements are instance state that all calls share, and Disconnect and CloseSession reset
 * it. Request throws before Connect, and until CreateSession runs the headers carry no
 * authentication token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Opc.Serializing;
using Opc.Types;

namespace Opc
{

/// <summary>
/// A client of the opc.tcp binary protocol (security mode None). One request is outstanding at a
/// time; callers that share an instance between threads lock it.
/// </summary>
public class OpcTcpClient
{
    #region Members

    /// <summary>
    /// Null means not connected: Request throws on null, and Disconnect and CloseSession return
    /// early.
    /// </summary>
    private OpcSession m_session;
    private NodeId m_authenticationToken;
    /// <summary>
    /// CreateHeader increments this counter, and its value serves as both the RequestHandle and the
    /// RequestId that Receive matches replies against.
    /// </summary>
    private uint m_lastRequestId;
    /// <summary>
    /// Publish collects these acknowledgements and sends them with the next Publish.
    /// </summary>
    private List<SubscriptionAcknowledgement> m_acknowledgements = new List<SubscriptionAcknowledgement>();

    #endregion

    /// <summary>
    /// How long to wait for a response, in milliseconds.
    /// </summary>
    public int Timeout { get; set; }

    public OpcTcpClient()
    {
        // Ten seconds by default; the value is also sent to the server as TimeoutHint and bounds
        // each wait in Receive.
        Timeout = 10000;
    }

    #region Connection

    /// <summary>
    /// Opens the tcp connection (Hello/Acknowledge) and the secure channel. An open connection is
    /// closed first, so one instance can reconnect.
    /// </summary>
    public void Connect(Uri url, MessageSecurityMode securityMode, string securityPolicyUri = "http://opcfoundation.org/UA/SecurityPolicy#None", uint bufferSize = 65535, byte[] clientCertificate = null)
    {
        Disconnect();

        OpcSession session = new OpcSession();
        session.TargetUrl = url.ToString();
        session.Port = url.Port;
        session.SecurityMode = securityMode;
        session.SecurityPolicyUri = securityPolicyUri;
        session.RecieveBufferSize = bufferSize;
        session.TransmitBufferSize = bufferSize;

        // m_session is set only after the Hello/Acknowledge succeeds, so a failed connect leaves
        // the client disconnected and later calls throw "Not connected".
        if (!OpcBaseProtocol.ConnectToServer(ref session, new byte[8192]))
            throw new OpcException("Couldn't connect to " + url, StatusCodes.BadNotConnected);
        m_session = session;

        OpenSecureChannelRequest request = new OpenSecureChannelRequest();
        request.SecurityMode = securityMode;
        // One hour, in milliseconds.
        request.RequestedLifetime = 3600000;

        // Request needs m_session, which is why it is assigned first. The channel and token ids
        // from the reply are then copied into the session.
        OpenSecureChannelResponse response = (OpenSecureChannelResponse)Request(request, OpcBaseProtocol.MessageType.Open);
        m_session.ChannelId = response.SecurityToken.ChannelId;
        m_session.TokenId = response.SecurityToken.TokenId;
    }

    /// <summary>
    /// Closes the secure channel and the tcp connection.
    /// </summary>
    public void Disconnect()
    {
        if (m_session == null)
            return;

        // the server sends no response to a close message
        try
        {
            // Arguments are evaluated left to right, so CreateHeader increments m_lastRequestId
            // before it is read as the third argument, and the request id matches the header's
            // handle. A failed send is ignored so that the transport is still torn down.
            Transmit(new CloseSecureChannelRequest() { RequestHeader = CreateHeader() }, OpcBaseProtocol.MessageType.Close, m_lastRequestId);
        }
        catch (OpcException)
        {
        }
        OpcBaseProtocol.Disconnect(m_session);
        m_session = null;
        // The token and the acknowledgements belong to the old connection and would be invalid on
        // a new one.
        m_authenticationToken = null;
        m_acknowledgements.Clear();
    }

    #endregion

    #region Discovery and session

    public ApplicationDescription[] FindServers()
    {
        return ((FindServersResponse)Request(new FindServersRequest() { EndpointUrl = m_session.TargetUrl })).Servers;
    }

    public EndpointDescription[] GetEndpoints()
    {
        return ((GetEndpointsResponse)Request(new GetEndpointsRequest() { EndpointUrl = m_session.TargetUrl })).Endpoints;
    }

    public void CreateSession()
    {
        CreateSessionRequest request = new CreateSessionRequest();
        request.EndpointUrl = m_session.TargetUrl;
        request.SessionName = "OpcTcpClient";
        // One hour, in milliseconds.
        request.RequestedSessionTimeout = 3600000;

        // From here on, CreateHeader puts this token into every request header.
        m_authenticationToken = ((CreateSessionResponse)Request(request)).AuthenticationToken;
    }

    /// <summary>
    /// Logs in with the given identity token (e.g. a UserNameIdentityToken), anonymously when it
    /// is null. A refused token throws.
    /// </summary>
    public void ActivateSession(IOpcObject identityToken = null, string[] localeIds = null)
    {
        ActivateSessionRequest request = new ActivateSessionRequest();
        // With no token given, an anonymous token with the policy id "Anonymous" is sent.
        request.UserIdentityToken = new ExtensionObject(identityToken ?? new AnonymousIdentityToken() { PolicyId = "Anonymous" });
        request.LocaleIds = localeIds;

        ActivateSessionResponse response = (ActivateSessionResponse)Request(request);
        // Results may be absent; otherwise the first bad status throws.
        if (response.Results != null)
        {
            foreach (StatusCodes result in response.Results)
                CheckStatus(result, "Session not activated");
        }
    }

    /// <summary>
    /// Closes the session; like Disconnect, it does nothing on a client that never connected (a
    /// form closing after its connect failed).
    /// </summary>
    public void CloseSession()
    {
        if (m_session == null)
            return;
        // The server is asked to delete this session's subscriptions as well. If Request throws,
        // the token and the acknowledgements stay as they were.
        Request(new CloseSessionRequest() { DeleteSubscriptions = true });
        m_authenticationToken = null;
        m_acknowledgements.Clear();
    }

    #endregion

    #region Browse paths

    /// <summary>
    /// Resolves a path like "/Objects/Monitor/Info" from start (the Root folder when null).
    /// Returns null when nothing matches.
    /// </summary>
    public NodeId TranslateBrowsePathsToNodeIds(string path, NodeId start = null)
    {
        // Wraps the path in a one-element array and returns the single result, null when nothing
        // matched.
        return TranslateBrowsePathsToNodeIds(start, new string[] { path })[0];
    }

    public NodeId[] TranslateBrowsePathsToNodeIds(NodeId start, params string[] paths)
    {
        TranslateBrowsePathsToNodeIdsRequest request = new TranslateBrowsePathsToNodeIdsRequest();
        request.BrowsePaths = new BrowsePath[paths.Length];

        for (int i = 0; i < paths.Length; i++)
        {
            // each name is one hierarchical step; leading, trailing and double slashes are skipped
            string[] names = paths[i].Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            RelativePathElement[] elements = new RelativePathElement[names.Length];
            for (int j = 0; j < names.Length; j++)
            {
                elements[j] = new RelativePathElement();
                // With subtypes included, each step follows any hierarchical reference, such as
                // Organizes or HasComponent.
                elements[j].ReferenceTypeId = new NodeId(ReferenceTypeIds.HierarchicalReferences);
                elements[j].IncludeSubtypes = true;
                elements[j].TargetName = new QualifiedName(names[j]);
            }

            request.BrowsePaths[i] = new BrowsePath();
            request.BrowsePaths[i].StartingNode = start ?? new NodeId(NodeIds.RootFolder);
            request.BrowsePaths[i].RelativePath = new RelativePath() { Elements = elements };
        }

        BrowsePathResult[] results = ((TranslateBrowsePathsToNodeIdsResponse)Request(request)).Results;

        NodeId[] nodes = new NodeId[paths.Length];
        for (int i = 0; i < paths.Length; i++)
        {
            // A path that fails or has no target stays null, and when several targets match only
            // the first is kept.
            if (IsGood(results[i].StatusCode) && results[i].Targets != null && results[i].Targets.Length > 0)
                nodes[i] = results[i].Targets[0].TargetId;
        }
        return nodes;
    }

    #endregion

    #region Read and write

    /// <summary>
    /// Reads one attribute and returns its plain value. A bad status throws.
    /// </summary>
    public object Read(NodeId nodeId, AttributeIds attributeId = AttributeIds.Value)
    {
        (object value, StatusCodes status) result = Read(new NodeId[] { nodeId }, new AttributeIds[] { attributeId })[0];
        CheckStatus(result.status, "Couldn't read " + nodeId);
        return result.value;
    }

    /// <summary>
    /// Reads every attribute, one (value, status) per attribute id in order, or the Value only.
    /// </summary>
    public (object, StatusCodes)[] Read(NodeId nodeId, bool allAttributes)
    {
        // Enum.GetValues returns the members sorted by value, and each one gives one result in
        // that order.
        AttributeIds[] attributeIds = allAttributes ? (AttributeIds[])Enum.GetValues(typeof(AttributeIds)) : new AttributeIds[] { AttributeIds.Value };
        return Read(new NodeId[] { nodeId }, attributeIds);
    }

    /// <summary>
    /// Reads each attribute of each node; the results go node by node.
    /// </summary>
    public (object, StatusCodes)[] Read(NodeId[] nodeIds, AttributeIds[] attributeIds)
    {
        ReadRequest request = new ReadRequest();
        // One entry per node and attribute pair. For example, with 2 nodes and 3 attributes there
        // are 6 entries: entry 4 has node 4/3 = 1 and attribute 4%3 = 1.
        request.NodesToRead = new ReadValueId[nodeIds.Length * attributeIds.Length];
        for (int i = 0; i < request.NodesToRead.Length; i++)
        {
            request.NodesToRead[i] = new ReadValueId();
            request.NodesToRead[i].NodeId = nodeIds[i / attributeIds.Length];
            request.NodesToRead[i].AttributeId = (uint)attributeIds[i % attributeIds.Length];
        }

        DataValue[] results = ((ReadResponse)Request(request)).Results;

        (object, StatusCodes)[] values = new (object, StatusCodes)[request.NodesToRead.Length];
        for (int i = 0; i < values.Length; i++)
            values[i] = (results[i].Value == null ? null : results[i].Value.ConvertToObject(), results[i].StatusCode);
        return values;
    }

    public object ReadByPath(string path)
    {
        // Starts from the Root folder and reads the Value attribute.
        return ReadByPath(path, null, AttributeIds.Value);
    }

    public object ReadByPath(string relativePath, NodeId start, AttributeIds attributeId)
    {
        NodeId nodeId = TranslateBrowsePathsToNodeIds(relativePath, start);
        // An unresolved path throws BadNoMatch instead of sending a read for a null node.
        if (nodeId == null)
            throw new OpcException("No node at " + relativePath, StatusCodes.BadNoMatch);
        return Read(nodeId, attributeId);
    }

    public StatusCodes Write(NodeId nodeId, object value, AttributeIds attributeId = AttributeIds.Value)
    {
        WriteValue node = new WriteValue();
        node.NodeId = nodeId;
        node.AttributeId = (uint)attributeId;
        // A Variant is sent as it is; any other value is wrapped in a new Variant.
        node.Value = new DataValue() { Value = (value as Variant) ?? new Variant(value) };

        // The write status is returned, not checked, so the caller has to test it.
        return ((WriteResponse)Request(new WriteRequest() { NodesToWrite = new WriteValue[] { node } })).Results[0];
    }

    public ReferenceDescription[] Browse(NodeId nodeId, ReferenceTypeIds referenceTypeId, BrowseDirection direction)
    {
        BrowseDescription node = new BrowseDescription();
        node.NodeId = nodeId;
        node.ReferenceTypeId = new NodeId(referenceTypeId);
        node.BrowseDirection = direction;
        node.IncludeSubtypes = true;
        node.ResultMask = 63; // all fields of ReferenceDescription

        BrowseResult result = ((BrowseResponse)Request(new BrowseRequest() { NodesToBrowse = new BrowseDescription[] { node } })).Results[0];
        CheckStatus(result.StatusCode, "Couldn't browse " + nodeId);
        // A node with no references gives an empty array, never null.
        return result.References ?? new ReferenceDescription[0];
    }

    #endregion

    #region Subscriptions

    public uint CreateSubscription(double publishingInterval, uint lifetimeCount, uint maxKeepAliveCount)
    {
        CreateSubscriptionRequest request = new CreateSubscriptionRequest();
        request.RequestedPublishingInterval = publishingInterval;
        request.RequestedLifetimeCount = lifetimeCount;
        request.RequestedMaxKeepAliveCount = maxKeepAliveCount;
        // Publishing is enabled at once, so Publish can receive data as soon as items are
        // monitored.
        request.PublishingEnabled = true;

        return ((CreateSubscriptionResponse)Request(request)).SubscriptionId;
    }

    /// <summary>
    /// Monitors one attribute of one node; returns the monitored item id.
    /// </summary>
    public uint CreateMonitoredItems(uint subscriptionId, NodeId nodeId, uint clientHandle, uint queueSize, double samplingInterval, DataChangeTrigger trigger, AttributeIds attributeId)
    {
        return CreateMonitoredItems(subscriptionId, new NodeId[] { nodeId }, new uint[] { clientHandle }, queueSize, samplingInterval, trigger, attributeId)[0];
    }

    /// <summary>
    /// Monitors one attribute of each node, nodeIds[i] with clientHandles[i]; returns the
    /// monitored item ids. A refused item throws.
    /// </summary>
    public uint[] CreateMonitoredItems(uint subscriptionId, NodeId[] nodeIds, uint[] clientHandles, uint queueSize, double samplingInterval = 0, DataChangeTrigger trigger = DataChangeTrigger.StatusValue, AttributeIds attributeId = AttributeIds.Value)
    {
        CreateMonitoredItemsRequest request = new CreateMonitoredItemsRequest();
        request.SubscriptionId = subscriptionId;
        request.ItemsToCreate = new MonitoredItemCreateRequest[nodeIds.Length];
        for (int i = 0; i < nodeIds.Length; i++)
        {
            MonitoringParameters parameters = new MonitoringParameters();
            parameters.ClientHandle = clientHandles[i];
            parameters.SamplingInterval = samplingInterval;
            parameters.QueueSize = queueSize;
            // When the queue is full, the oldest queued value is dropped.
            parameters.DiscardOldest = true;
            // The trigger sets which changes get reported; the default, StatusValue, reports
            // changes of status or value.
            parameters.Filter = new ExtensionObject(new DataChangeFilter() { Trigger = trigger });

            request.ItemsToCreate[i] = new MonitoredItemCreateRequest();
            request.ItemsToCreate[i].ItemToMonitor = new ReadValueId() { NodeId = nodeIds[i], AttributeId = (uint)attributeId };
            request.ItemsToCreate[i].MonitoringMode = MonitoringMode.Reporting;
            request.ItemsToCreate[i].RequestedParameters = parameters;
        }

        MonitoredItemCreateResult[] results = ((CreateMonitoredItemsResponse)Request(request)).Results;

        uint[] ids = new uint[results.Length];
        for (int i = 0; i < results.Length; i++)
        {
            // Results are checked in order, and the first refused item throws; items created
            // before it stay on the server, but their ids are not returned.
            CheckStatus(results[i].StatusCode, "Couldn't monitor " + nodeIds[i]);
            ids[i] = results[i].MonitoredItemId;
        }
        return ids;
    }

    public StatusCodes[] DeleteMonitoredItems(uint subscriptionId, uint[] monitoredItemIds)
    {
        // The per-item statuses are returned unchecked.
        return ((DeleteMonitoredItemsResponse)Request(new DeleteMonitoredItemsRequest() { SubscriptionId = subscriptionId, MonitoredItemIds = monitoredItemIds })).Results;
    }

    /// <summary>
    /// Waits for the next notification message (or keep-alive) and returns its data changes.
    /// Each message received is acknowledged with the next Publish.
    /// </summary>
    public DataChangeNotification[] Publish()
    {
        PublishRequest request = new PublishRequest();
        // Sends the acknowledgements gathered by the previous Publish.
        request.SubscriptionAcknowledgements = m_acknowledgements.ToArray();

        PublishResponse response = (PublishResponse)Request(request);
        // Cleared only after Request succeeds, so if it throws the same acknowledgements are sent
        // again next time.
        m_acknowledgements.Clear();

        List<DataChangeNotification> notifications = new List<DataChangeNotification>();
        NotificationMessage message = response.NotificationMessage;

        // a keep-alive has no data and is not acknowledged
        if (message != null && message.NotificationData != null && message.NotificationData.Length > 0)
        {
            // The message is acknowledged even when none of its data is a DataChangeNotification.
            m_acknowledgements.Add(new SubscriptionAcknowledgement() { SubscriptionId = response.SubscriptionId, SequenceNumber = message.SequenceNumber });
            foreach (ExtensionObject data in message.NotificationData)
            {
                // Notification data of other types is skipped.
                if (data != null && data.GetObject() is DataChangeNotification)
                    notifications.Add((DataChangeNotification)data.GetObject());
            }
        }
        return notifications.ToArray();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Calls a method node; returns its output arguments. A bad result throws.
    /// </summary>
    public Variant[] Call(NodeId objectId, NodeId methodId, params Variant[] inputArguments)
    {
        CallMethodRequest method = new CallMethodRequest() { ObjectId = objectId, MethodId = methodId, InputArguments = inputArguments };

        CallMethodResult result = ((CallResponse)Request(new CallRequest() { MethodsToCall = new CallMethodRequest[] { method } })).Results[0];
        CheckStatus(result.StatusCode, "Call of " + methodId + " failed");
        // Output arguments are returned as the server sent them.
        return result.OutputArguments;
    }

    #endregion

    #region Private Methods

    private static bool IsGood(StatusCodes status)
    {
        // The top bit of a status code marks Bad severity, so Good and Uncertain codes both pass
        // this test.
        return ((uint)status & 0x80000000) == 0;
    }

    private static void CheckStatus(StatusCodes status, string message)
    {
        if (!IsGood(status))
            throw new OpcException(message + ": " + status, status);
    }

    private RequestHeader CreateHeader()
    {
        RequestHeader header = new RequestHeader();
        header.AuthenticationToken = m_authenticationToken;
        header.Timestamp = DateTime.UtcNow;
        // Pre-increment, so the first request uses handle 1.
        header.RequestHandle = ++m_lastRequestId;
        header.TimeoutHint = (uint)Timeout;
        return header;
    }

    /// <summary>
    /// Sends the request and waits for the response to it. A ServiceFault throws.
    /// </summary>
    private IOpcResponse Request(IOpcRequest request, OpcBaseProtocol.MessageType type = OpcBaseProtocol.MessageType.Message)
    {
        if (m_session == null)
            throw new OpcException("Not connected", StatusCodes.BadNotConnected);

        request.RequestHeader = CreateHeader();
        // The RequestId equals the handle, which lets Receive recognise the matching reply.
        request.RequestId = request.RequestHeader.RequestHandle;
        Transmit(request, type, request.RequestId);

        IOpcResponse response = Receive(request.RequestId);
        // A ServiceFault throws, with the server's diagnostic text when there is any, otherwise
        // with the service result.
        if (response is ServiceFault)
        {
            ResponseHeader header = response.ResponseHeader;
            string text = (header.ServiceDiagnostics != null) ? header.ServiceDiagnostics.AdditionalInfo : null;
            throw new OpcException(text ?? ("Service fault: " + header.ServiceResult), header.ServiceResult);
        }
        return response;
    }

    /// <summary>
    /// Encodes the object and sends it, split into chunks that fit the server's receive buffer.
    /// </summary>
    private void Transmit(IOpcObject opc_msg, OpcBaseProtocol.MessageType type, uint requestId)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            // The type's encoding NodeId is written ahead of the body, which is the order Receive
            // decodes in.
            Serialize.EncodeNodeId(new NodeId(opc_msg.BinaryEncodingId), stream);
            Serialize.Encode(opc_msg.BinaryEncodingId, opc_msg, stream);

            OpcBaseProtocol.Message message = new OpcBaseProtocol.Message();
            message.Type = type;
            message.RequestId = requestId;
            // GetBuffer returns the whole underlying buffer, which can be longer than what was
            // written, so the real length comes from stream.Position.
            message.SerializedData = stream.GetBuffer();

            int length = (int)stream.Position;
            // Payload per chunk is the send buffer size minus the message header. With a
            // 65535-byte buffer and, say, a 24-byte header, a chunk is 65511 bytes, so a
            // 100000-byte message goes as 65511 bytes and then 34489 bytes.
            int chunk = (int)m_session.TransmitBufferSize - OpcBaseProtocol.GetMessageHeaderLength(m_session, message);
            for (int offset = 0; ; offset += chunk)
            {
                // A message that fits in one chunk, or an empty one, is sent once and the loop
                // ends on its first pass.
                bool last = (length - offset <= chunk);
                // Every chunk but the last is marked BrokenMessage, and only the last one carries
                // the real message type.
                message.Type = last ? type : OpcBaseProtocol.MessageType.BrokenMessage;
                message.Offset = offset;
                message.Length = last ? length - offset : chunk;
                // Each chunk uses the next sequence number of the session.
                message.SequenceNumber = m_session.SequenceNumber++;

                if (!OpcBaseProtocol.TransmitMessage(m_session, message))
                    throw new OpcException("Couldn't send to server", StatusCodes.BadConnectionClosed);
                if (last)
                    break;
            }
        }
    }

    /// <summary>
    /// Receives messages until the response to requestId arrives; a late response to an earlier
    /// request is dropped.
    /// </summary>
    private IOpcResponse Receive(uint requestId)
    {
        for (;;)
        {
            OpcBaseProtocol.Message message = new OpcBaseProtocol.Message();
            using (MemoryStream stream = new MemoryStream())
            using (MemoryStream storage = new MemoryStream())
            {
                // Timeout applies to each message, so if other messages are skipped the total wait
                // can go beyond Timeout.
                if (!OpcBaseProtocol.ReceiveFullMessage(m_session, ref message, stream, Timeout, storage))
                    throw new OpcException("No response from server", StatusCodes.BadTimeout);

                // An Error or Abort message from the server ends the wait with the server's code.
                if (message.Type == OpcBaseProtocol.MessageType.Error || message.Type == OpcBaseProtocol.MessageType.Abort)
                    throw new OpcException(message.ErrorMessage, (StatusCodes)message.ErrorCode);

                // A reply to some other request, such as a late one, is skipped and the wait goes
                // on.
                if (message.RequestId != requestId)
                    continue;

                int offset = message.Offset;
                NodeId typeId = Serialize.DecodeNodeId(message.SerializedData, ref offset);
                // The numeric type id selects the decoder, and the body is decoded from where that
                // id ended.
                return (IOpcResponse)Serialize.Decode((NodeIds)typeId.Numeric, message.SerializedData, ref offset);
            }
        }
    }

    #endregion
}

}

/*
 * Encode turns a NodeIds value chosen by the caller into a call on the matching binary encoder,
 * and passes the caller's stream straight through to it. The id decides the case, not the runtime
 * class of obj. Each case then casts or unboxes obj to the type its label names, so an id paired
 * with the wrong object fails at the cast. Encode keeps no state of its own and never opens,
 * flushes, seeks or closes the stream, which stays the caller's job. The cast always runs before
 * the encoder, so a cast failure leaves the stream as it was.
 */
using System;
using System.IO;
using System.Xml;
using Opc.Types;
namespace Opc.Serializing
{
    public partial class Serialize
    {
        /// <summary>
        /// Dispatches on the kind id rather than on obj.GetType(), so the caller decides the wire
        /// form and obj must match it. Every structured message uses its _Encoding_DefaultBinary
        /// id, while the built-in scalar and value kinds from Boolean to DiagnosticInfo use their
        /// plain type ids. Passing a structure's plain data type id instead of its encoding id
        /// finds no case and falls through to the exception at the end. Nothing is written to the
        /// stream before a case is chosen.
        /// </summary>
        public static void Encode(NodeIds objtype, object obj, Stream stream) {
            // Each case ends in break with no fall-through. Adding a kind means one new label
            // mapped to its own encoder, and a label whose enum value equals an existing one will
            // not compile.
            switch (objtype) {
                // For every structured case, the cast to the class passes null through and accepts
                // derived instances. Only an unrelated type throws InvalidCastException, and that
                // happens before anything is written.
                case NodeIds.RequestHeader_Encoding_DefaultBinary: EncodeRequestHeader((RequestHeader)obj, stream); break;
                // SignatureData and SignedSoftwareCertificate each have a case of their own.
                // Either can be written alone, with no request around it, as long as the id names
                // that same class.
                case NodeIds.SignatureData_Encoding_DefaultBinary: EncodeSignatureData((SignatureData)obj, stream); break;
                case NodeIds.SignedSoftwareCertificate_Encoding_DefaultBinary: EncodeSignedSoftwareCertificate((SignedSoftwareCertificate)obj, stream); break;
                // A service's request and response are separate cases with separate ids, so the id
                // has to match the direction of the message held. An ActivateSessionResponse sent
                // under this id passes the cast only if it is, or derives from,
                // ActivateSessionRequest.
                case NodeIds.ActivateSessionRequest_Encoding_DefaultBinary: EncodeActivateSessionRequest((ActivateSessionRequest)obj, stream); break;
                // ResponseHeader has its own id, apart from RequestHeader. Which header encoder
                // runs depends only on which of the two ids the caller passes.
                case NodeIds.ResponseHeader_Encoding_DefaultBinary: EncodeResponseHeader((ResponseHeader)obj, stream); break;
                case NodeIds.ActivateSessionResponse_Encoding_DefaultBinary: EncodeActivateSessionResponse((ActivateSessionResponse)obj, stream); break;
                // AddNodes has cases for the single item, the request, the per-item result and the
                // response. A caller can therefore write any one of them alone, for example one
                // AddNodesItem, without building the whole request.
                case NodeIds.AddNodesItem_Encoding_DefaultBinary: EncodeAddNodesItem((AddNodesItem)obj, stream); break;
                case NodeIds.AddNodesRequest_Encoding_DefaultBinary: EncodeAddNodesRequest((AddNodesRequest)obj, stream); break;
                case NodeIds.AddNodesResult_Encoding_DefaultBinary: EncodeAddNodesResult((AddNodesResult)obj, stream); break;
                case NodeIds.AddNodesResponse_Encoding_DefaultBinary: EncodeAddNodesResponse((AddNodesResponse)obj, stream); break;
                // AddReferencesItem works the same way as AddNodesItem. Its id selects only the
                // item encoder, and a whole AddReferencesRequest needs the request id on the next
                // line.
                case NodeIds.AddReferencesItem_Encoding_DefaultBinary: EncodeAddReferencesItem((AddReferencesItem)obj, stream); break;
                case NodeIds.AddReferencesRequest_Encoding_DefaultBinary: EncodeAddReferencesRequest((AddReferencesRequest)obj, stream); break;
                case NodeIds.AddReferencesResponse_Encoding_DefaultBinary: EncodeAddReferencesResponse((AddReferencesResponse)obj, stream); break;
                // A filter and the result that reports on it are different classes under different
                // ids. An AggregateFilterResult sent under the AggregateFilter id fails the cast
                // unless its class derives from AggregateFilter.
                case NodeIds.AggregateFilter_Encoding_DefaultBinary: EncodeAggregateFilter((AggregateFilter)obj, stream); break;
                case NodeIds.AggregateFilterResult_Encoding_DefaultBinary: EncodeAggregateFilterResult((AggregateFilterResult)obj, stream); break;
                case NodeIds.Annotation_Encoding_DefaultBinary: EncodeAnnotation((Annotation)obj, stream); break;
                case NodeIds.ApplicationDescription_Encoding_DefaultBinary: EncodeApplicationDescription((ApplicationDescription)obj, stream); break;
                case NodeIds.Argument_Encoding_DefaultBinary: EncodeArgument((Argument)obj, stream); break;
                case NodeIds.EnumValueInfo_Encoding_DefaultBinary: EncodeEnumValueInfo((EnumValueInfo)obj, stream); break;
                case NodeIds.TimeZoneDataType_Encoding_DefaultBinary: EncodeTimeZoneDataType((TimeZoneDataType)obj, stream); break;
                // ArrayTestType is dispatched exactly like the service messages. Nothing in the
                // switch treats the test kinds differently.
                case NodeIds.ArrayTestType_Encoding_DefaultBinary: EncodeArrayTestType((ArrayTestType)obj, stream); break;
                // RelativePathElement and RelativePath are separate kinds. A single element can be
                // written alone under its own id, and the whole path under the id on the next
                // line.
                case NodeIds.RelativePathElement_Encoding_DefaultBinary: EncodeRelativePathElement((RelativePathElement)obj, stream); break;
                case NodeIds.RelativePath_Encoding_DefaultBinary: EncodeRelativePath((RelativePath)obj, stream); break;
                // AttributeOperand is one of four operand kinds. ElementOperand, LiteralOperand
                // and SimpleAttributeOperand have their own cases further down, and each needs its
                // own id because each cast names only one class.
                case NodeIds.AttributeOperand_Encoding_DefaultBinary: EncodeAttributeOperand((AttributeOperand)obj, stream); break;
                case NodeIds.BrowseDescription_Encoding_DefaultBinary: EncodeBrowseDescription((BrowseDescription)obj, stream); break;
                // BrowseNextRequest and its response have ids distinct from BrowseRequest and
                // BrowseResponse further down, so the two pairs are not interchangeable.
                case NodeIds.BrowseNextRequest_Encoding_DefaultBinary: EncodeBrowseNextRequest((BrowseNextRequest)obj, stream); break;
                case NodeIds.ReferenceDescription_Encoding_DefaultBinary: EncodeReferenceDescription((ReferenceDescription)obj, stream); break;
                case NodeIds.BrowseResult_Encoding_DefaultBinary: EncodeBrowseResult((BrowseResult)obj, stream); break;
                case NodeIds.BrowseNextResponse_Encoding_DefaultBinary: EncodeBrowseNextResponse((BrowseNextResponse)obj, stream); break;
                // BrowsePath, BrowsePathTarget and BrowsePathResult are three separate kinds. A
                // target sent under the path id is cast to BrowsePath and throws
                // InvalidCastException unless its class derives from BrowsePath.
                case NodeIds.BrowsePath_Encoding_DefaultBinary: EncodeBrowsePath((BrowsePath)obj, stream); break;
                case NodeIds.BrowsePathTarget_Encoding_DefaultBinary: EncodeBrowsePathTarget((BrowsePathTarget)obj, stream); break;
                case NodeIds.BrowsePathResult_Encoding_DefaultBinary: EncodeBrowsePathResult((BrowsePathResult)obj, stream); break;
                // ViewDescription has its own case, apart from ViewAttributes and ViewNode near
                // the end of the switch. The three ids are not interchangeable.
                case NodeIds.ViewDescription_Encoding_DefaultBinary: EncodeViewDescription((ViewDescription)obj, stream); break;
                case NodeIds.BrowseRequest_Encoding_DefaultBinary: EncodeBrowseRequest((BrowseRequest)obj, stream); break;
                case NodeIds.BrowseResponse_Encoding_DefaultBinary: EncodeBrowseResponse((BrowseResponse)obj, stream); break;
                case NodeIds.BuildInfo_Encoding_DefaultBinary: EncodeBuildInfo((BuildInfo)obj, stream); break;
                // The names CallMethodRequest and CallRequest differ by one word but belong to
                // separate cases and classes. Choosing the wrong id makes the cast fail; it does
                // not write the other form.
                case NodeIds.CallMethodRequest_Encoding_DefaultBinary: EncodeCallMethodRequest((CallMethodRequest)obj, stream); break;
                case NodeIds.CallMethodResult_Encoding_DefaultBinary: EncodeCallMethodResult((CallMethodResult)obj, stream); break;
                case NodeIds.CallRequest_Encoding_DefaultBinary: EncodeCallRequest((CallRequest)obj, stream); break;
                case NodeIds.CallResponse_Encoding_DefaultBinary: EncodeCallResponse((CallResponse)obj, stream); break;
                // CancelRequest and CancelResponse follow the same pairing, and each is accepted
                // only under its own id.
                case NodeIds.CancelRequest_Encoding_DefaultBinary: EncodeCancelRequest((CancelRequest)obj, stream); break;
                case NodeIds.CancelResponse_Encoding_DefaultBinary: EncodeCancelResponse((CancelResponse)obj, stream); break;
                // Despite the shared word Token, ChannelSecurityToken has its own id and encoder.
                // It is never routed to the identity token encoders near the end of the switch.
                case NodeIds.ChannelSecurityToken_Encoding_DefaultBinary: EncodeChannelSecurityToken((ChannelSecurityToken)obj, stream); break;
                // Closing a secure channel and closing a session are different messages with
                // different ids. The CloseSession objects two lines down must not be sent under
                // these ids.
                case NodeIds.CloseSecureChannelRequest_Encoding_DefaultBinary: EncodeCloseSecureChannelRequest((CloseSecureChannelRequest)obj, stream); break;
                case NodeIds.CloseSecureChannelResponse_Encoding_DefaultBinary: EncodeCloseSecureChannelResponse((CloseSecureChannelResponse)obj, stream); break;
                case NodeIds.CloseSessionRequest_Encoding_DefaultBinary: EncodeCloseSessionRequest((CloseSessionRequest)obj, stream); break;
                case NodeIds.CloseSessionResponse_Encoding_DefaultBinary: EncodeCloseSessionResponse((CloseSessionResponse)obj, stream); break;
                // ScalarTestType and CompositeTestType follow the same rules as ArrayTestType. A
                // change to either class reaches the stream through these cases only when the
                // caller passes these exact ids.
                case NodeIds.ScalarTestType_Encoding_DefaultBinary: EncodeScalarTestType((ScalarTestType)obj, stream); break;
                case NodeIds.CompositeTestType_Encoding_DefaultBinary: EncodeCompositeTestType((CompositeTestType)obj, stream); break;
                // ContentFilterElement and ContentFilter are part and whole, and their result
                // types on the next two lines split the same way. Each of the four needs the id
                // that names its own class.
                case NodeIds.ContentFilterElement_Encoding_DefaultBinary: EncodeContentFilterElement((ContentFilterElement)obj, stream); break;
                case NodeIds.ContentFilter_Encoding_DefaultBinary: EncodeContentFilter((ContentFilter)obj, stream); break;
                case NodeIds.ContentFilterElementResult_Encoding_DefaultBinary: EncodeContentFilterElementResult((ContentFilterElementResult)obj, stream); break;
                case NodeIds.ContentFilterResult_Encoding_DefaultBinary: EncodeContentFilterResult((ContentFilterResult)obj, stream); break;
                // ReadValueId has its own id and can be written alone, without any of the
                // monitored item cases around it.
                case NodeIds.ReadValueId_Encoding_DefaultBinary: EncodeReadValueId((ReadValueId)obj, stream); break;
                case NodeIds.MonitoringParameters_Encoding_DefaultBinary: EncodeMonitoringParameters((MonitoringParameters)obj, stream); break;
                // MonitoredItemCreateRequest and CreateMonitoredItemsRequest differ only in word
                // order, yet they are separate ids and separate classes. Mixing them up makes the
                // cast throw unless one class derives from the other.
                case NodeIds.MonitoredItemCreateRequest_Encoding_DefaultBinary: EncodeMonitoredItemCreateRequest((MonitoredItemCreateRequest)obj, stream); break;
                case NodeIds.CreateMonitoredItemsRequest_Encoding_DefaultBinary: EncodeCreateMonitoredItemsRequest((CreateMonitoredItemsRequest)obj, stream); break;
                // The result side repeats the same near-identical naming:
                // MonitoredItemCreateResult and CreateMonitoredItemsResponse are different ids
                // with different encoders.
                case NodeIds.MonitoredItemCreateResult_Encoding_DefaultBinary: EncodeMonitoredItemCreateResult((MonitoredItemCreateResult)obj, stream); break;
                case NodeIds.CreateMonitoredItemsResponse_Encoding_DefaultBinary: EncodeCreateMonitoredItemsResponse((CreateMonitoredItemsResponse)obj, stream); break;
                case NodeIds.CreateSessionRequest_Encoding_DefaultBinary: EncodeCreateSessionRequest((CreateSessionRequest)obj, stream); break;
                // UserTokenPolicy and EndpointDescription have cases of their own, so each can be
                // written apart from the CreateSession messages on either side of them.
                case NodeIds.UserTokenPolicy_Encoding_DefaultBinary: EncodeUserTokenPolicy((UserTokenPolicy)obj, stream); break;
                case NodeIds.EndpointDescription_Encoding_DefaultBinary: EncodeEndpointDescription((EndpointDescription)obj, stream); break;
                case NodeIds.CreateSessionResponse_Encoding_DefaultBinary: EncodeCreateSessionResponse((CreateSessionResponse)obj, stream); break;
                case NodeIds.CreateSubscriptionRequest_Encoding_DefaultBinary: EncodeCreateSubscriptionRequest((CreateSubscriptionRequest)obj, stream); break;
                case NodeIds.CreateSubscriptionResponse_Encoding_DefaultBinary: EncodeCreateSubscriptionResponse((CreateSubscriptionResponse)obj, stream); break;
                // DataChangeFilter is a separate kind from AggregateFilter and EventFilter. Each
                // filter class is written only under its own id.
                case NodeIds.DataChangeFilter_Encoding_DefaultBinary: EncodeDataChangeFilter((DataChangeFilter)obj, stream); break;
                // MonitoredItemNotification and DataChangeNotification differ in both id and
                // encoder. The DataChangeNotification id on the next line never selects the
                // MonitoredItemNotification encoder.
                case NodeIds.MonitoredItemNotification_Encoding_DefaultBinary: EncodeMonitoredItemNotification((MonitoredItemNotification)obj, stream); break;
                case NodeIds.DataChangeNotification_Encoding_DefaultBinary: EncodeDataChangeNotification((DataChangeNotification)obj, stream); break;
                // DataTypeAttributes is one of several attributes kinds, each with its own case.
                // As with UserIdentityToken, a subclass sent under a base class's id passes the
                // cast and goes through the base encoder.
                case NodeIds.DataTypeAttributes_Encoding_DefaultBinary: EncodeDataTypeAttributes((DataTypeAttributes)obj, stream); break;
                // The node kinds follow the same id-first rule. A subclass of Node sent under the
                // Node id further down goes through EncodeNode, not through its own encoder.
                case NodeIds.ReferenceNode_Encoding_DefaultBinary: EncodeReferenceNode((ReferenceNode)obj, stream); break;
                case NodeIds.DataTypeNode_Encoding_DefaultBinary: EncodeDataTypeNode((DataTypeNode)obj, stream); break;
                // The history detail kinds each have their own id: this one, DeleteEventDetails,
                // DeleteRawModifiedDetails, UpdateDataDetails, UpdateEventDetails and
                // HistoryUpdateDetails. The id passed decides which encoder runs.
                case NodeIds.DeleteAtTimeDetails_Encoding_DefaultBinary: EncodeDeleteAtTimeDetails((DeleteAtTimeDetails)obj, stream); break;
                case NodeIds.DeleteEventDetails_Encoding_DefaultBinary: EncodeDeleteEventDetails((DeleteEventDetails)obj, stream); break;
                // The Delete services here come in request and response pairs for monitored items,
                // nodes, references and subscriptions. Each message is accepted only under its own
                // id.
                case NodeIds.DeleteMonitoredItemsRequest_Encoding_DefaultBinary: EncodeDeleteMonitoredItemsRequest((DeleteMonitoredItemsRequest)obj, stream); break;
                case NodeIds.DeleteMonitoredItemsResponse_Encoding_DefaultBinary: EncodeDeleteMonitoredItemsResponse((DeleteMonitoredItemsResponse)obj, stream); break;
                // DeleteNodesItem, and DeleteReferencesItem a few lines down, can be written
                // alone, like the Add item kinds.
                case NodeIds.DeleteNodesItem_Encoding_DefaultBinary: EncodeDeleteNodesItem((DeleteNodesItem)obj, stream); break;
                case NodeIds.DeleteNodesRequest_Encoding_DefaultBinary: EncodeDeleteNodesRequest((DeleteNodesRequest)obj, stream); break;
                case NodeIds.DeleteNodesResponse_Encoding_DefaultBinary: EncodeDeleteNodesResponse((DeleteNodesResponse)obj, stream); break;
                case NodeIds.DeleteRawModifiedDetails_Encoding_DefaultBinary: EncodeDeleteRawModifiedDetails((DeleteRawModifiedDetails)obj, stream); break;
                case NodeIds.DeleteReferencesItem_Encoding_DefaultBinary: EncodeDeleteReferencesItem((DeleteReferencesItem)obj, stream); break;
                case NodeIds.DeleteReferencesRequest_Encoding_DefaultBinary: EncodeDeleteReferencesRequest((DeleteReferencesRequest)obj, stream); break;
                case NodeIds.DeleteReferencesResponse_Encoding_DefaultBinary: EncodeDeleteReferencesResponse((DeleteReferencesResponse)obj, stream); break;
                case NodeIds.DeleteSubscriptionsRequest_Encoding_DefaultBinary: EncodeDeleteSubscriptionsRequest((DeleteSubscriptionsRequest)obj, stream); break;
                case NodeIds.DeleteSubscriptionsResponse_Encoding_DefaultBinary: EncodeDeleteSubscriptionsResponse((DeleteSubscriptionsResponse)obj, stream); break;
                // ElementOperand is another operand kind with its own id. An operand is never
                // routed by its class, so the caller must know which operand it holds.
                case NodeIds.ElementOperand_Encoding_DefaultBinary: EncodeElementOperand((ElementOperand)obj, stream); break;
                // EndpointConfiguration is distinct from EndpointDescription above. The two ids
                // select different casts and different encoders.
                case NodeIds.EndpointConfiguration_Encoding_DefaultBinary: EncodeEndpointConfiguration((EndpointConfiguration)obj, stream); break;
                case NodeIds.EUInformation_Encoding_DefaultBinary: EncodeEUInformation((EUInformation)obj, stream); break;
                // EventFieldList, EventFilter and EventFilterResult are separate kinds. The
                // EventNotification case near the end of the switch is yet another id.
                case NodeIds.EventFieldList_Encoding_DefaultBinary: EncodeEventFieldList((EventFieldList)obj, stream); break;
                case NodeIds.SimpleAttributeOperand_Encoding_DefaultBinary: EncodeSimpleAttributeOperand((SimpleAttributeOperand)obj, stream); break;
                case NodeIds.EventFilter_Encoding_DefaultBinary: EncodeEventFilter((EventFilter)obj, stream); break;
                case NodeIds.EventFilterResult_Encoding_DefaultBinary: EncodeEventFilterResult((EventFilterResult)obj, stream); break;
                // The FindServers and GetEndpoints messages follow the same request and response
                // pairing, each under its own id.
                case NodeIds.FindServersRequest_Encoding_DefaultBinary: EncodeFindServersRequest((FindServersRequest)obj, stream); break;
                case NodeIds.FindServersResponse_Encoding_DefaultBinary: EncodeFindServersResponse((FindServersResponse)obj, stream); break;
                case NodeIds.GetEndpointsRequest_Encoding_DefaultBinary: EncodeGetEndpointsRequest((GetEndpointsRequest)obj, stream); break;
                case NodeIds.GetEndpointsResponse_Encoding_DefaultBinary: EncodeGetEndpointsResponse((GetEndpointsResponse)obj, stream); break;
                // HistoryData and HistoryEvent have separate ids. Neither cast accepts the other
                // class unless one derives from the other, so the caller must pass the id that
                // matches the object.
                case NodeIds.HistoryData_Encoding_DefaultBinary: EncodeHistoryData((HistoryData)obj, stream); break;
                case NodeIds.HistoryEvent_Encoding_DefaultBinary: EncodeHistoryEvent((HistoryEvent)obj, stream); break;
                // HistoryRead has cases for the per-node id, the request, the per-node result and
                // the response. Only the response id selects EncodeHistoryReadResponse.
                case NodeIds.HistoryReadValueId_Encoding_DefaultBinary: EncodeHistoryReadValueId((HistoryReadValueId)obj, stream); break;
                case NodeIds.HistoryReadRequest_Encoding_DefaultBinary: EncodeHistoryReadRequest((HistoryReadRequest)obj, stream); break;
                case NodeIds.HistoryReadResult_Encoding_DefaultBinary: EncodeHistoryReadResult((HistoryReadResult)obj, stream); break;
                case NodeIds.HistoryReadResponse_Encoding_DefaultBinary: EncodeHistoryReadResponse((HistoryReadResponse)obj, stream); break;
                case NodeIds.HistoryUpdateDetails_Encoding_DefaultBinary: EncodeHistoryUpdateDetails((HistoryUpdateDetails)obj, stream); break;
                // HistoryUpdateRequest and HistoryUpdateResponse are separate from the detail
                // kinds, and each is written only under its own id.
                case NodeIds.HistoryUpdateRequest_Encoding_DefaultBinary: EncodeHistoryUpdateRequest((HistoryUpdateRequest)obj, stream); break;
                case NodeIds.HistoryUpdateResult_Encoding_DefaultBinary: EncodeHistoryUpdateResult((HistoryUpdateResult)obj, stream); break;
                case NodeIds.HistoryUpdateResponse_Encoding_DefaultBinary: EncodeHistoryUpdateResponse((HistoryUpdateResponse)obj, stream); break;
                // LiteralOperand is the fourth operand kind, alongside AttributeOperand,
                // ElementOperand and SimpleAttributeOperand. That makes four ids and four
                // encoders.
                case NodeIds.LiteralOperand_Encoding_DefaultBinary: EncodeLiteralOperand((LiteralOperand)obj, stream); break;
                case NodeIds.MethodAttributes_Encoding_DefaultBinary: EncodeMethodAttributes((MethodAttributes)obj, stream); break;
                case NodeIds.MethodNode_Encoding_DefaultBinary: EncodeMethodNode((MethodNode)obj, stream); break;
                // ModelChangeStructureDataType and SemanticChangeStructureDataType further down
                // have similar names but are separate cases and are not interchangeable.
                case NodeIds.ModelChangeStructureDataType_Encoding_DefaultBinary: EncodeModelChangeStructureDataType((ModelChangeStructureDataType)obj, stream); break;
                // As with creation, MonitoredItemModifyRequest and ModifyMonitoredItemsRequest
                // differ only in word order and map to different encoders. The result and response
                // lines that follow repeat that split.
                case NodeIds.MonitoredItemModifyRequest_Encoding_DefaultBinary: EncodeMonitoredItemModifyRequest((MonitoredItemModifyRequest)obj, stream); break;
                case NodeIds.ModifyMonitoredItemsRequest_Encoding_DefaultBinary: EncodeModifyMonitoredItemsRequest((ModifyMonitoredItemsRequest)obj, stream); break;
                case NodeIds.MonitoredItemModifyResult_Encoding_DefaultBinary: EncodeMonitoredItemModifyResult((MonitoredItemModifyResult)obj, stream); break;
                case NodeIds.ModifyMonitoredItemsResponse_Encoding_DefaultBinary: EncodeModifyMonitoredItemsResponse((ModifyMonitoredItemsResponse)obj, stream); break;
                // ModifySubscription has only request and response cases, under ids distinct from
                // the CreateSubscription pair.
                case NodeIds.ModifySubscriptionRequest_Encoding_DefaultBinary: EncodeModifySubscriptionRequest((ModifySubscriptionRequest)obj, stream); break;
                case NodeIds.ModifySubscriptionResponse_Encoding_DefaultBinary: EncodeModifySubscriptionResponse((ModifySubscriptionResponse)obj, stream); break;
                case NodeIds.Node_Encoding_DefaultBinary: EncodeNode((Node)obj, stream); break;
                case NodeIds.NodeAttributes_Encoding_DefaultBinary: EncodeNodeAttributes((NodeAttributes)obj, stream); break;
                // NodeReference, QueryDataDescription and NodeTypeDescription can each be written
                // alone. The query messages further down have ids of their own.
                case NodeIds.NodeReference_Encoding_DefaultBinary: EncodeNodeReference((NodeReference)obj, stream); break;
                case NodeIds.QueryDataDescription_Encoding_DefaultBinary: EncodeQueryDataDescription((QueryDataDescription)obj, stream); break;
                case NodeIds.NodeTypeDescription_Encoding_DefaultBinary: EncodeNodeTypeDescription((NodeTypeDescription)obj, stream); break;
                // NotificationMessage is a separate kind from DataChangeNotification and
                // StatusChangeNotification. Its id selects only EncodeNotificationMessage.
                case NodeIds.NotificationMessage_Encoding_DefaultBinary: EncodeNotificationMessage((NotificationMessage)obj, stream); break;
                case NodeIds.ObjectAttributes_Encoding_DefaultBinary: EncodeObjectAttributes((ObjectAttributes)obj, stream); break;
                case NodeIds.ObjectNode_Encoding_DefaultBinary: EncodeObjectNode((ObjectNode)obj, stream); break;
                case NodeIds.ObjectTypeAttributes_Encoding_DefaultBinary: EncodeObjectTypeAttributes((ObjectTypeAttributes)obj, stream); break;
                case NodeIds.ObjectTypeNode_Encoding_DefaultBinary: EncodeObjectTypeNode((ObjectTypeNode)obj, stream); break;
                // The OpenSecureChannel pair is distinct from the CloseSecureChannel pair earlier,
                // and each message is accepted only under its own id.
                case NodeIds.OpenSecureChannelRequest_Encoding_DefaultBinary: EncodeOpenSecureChannelRequest((OpenSecureChannelRequest)obj, stream); break;
                case NodeIds.OpenSecureChannelResponse_Encoding_DefaultBinary: EncodeOpenSecureChannelResponse((OpenSecureChannelResponse)obj, stream); break;
                // ParsingResult and StatusResult are separate kinds. Each still goes through its
                // cast, so pairing either with the wrong id throws InvalidCastException.
                case NodeIds.ParsingResult_Encoding_DefaultBinary: EncodeParsingResult((ParsingResult)obj, stream); break;
                case NodeIds.StatusResult_Encoding_DefaultBinary: EncodeStatusResult((StatusResult)obj, stream); break;
                // The diagnostics kinds are spread through the switch. ProgramDiagnosticDataType,
                // SamplingIntervalDiagnosticsDataType, ServerDiagnosticsSummaryDataType,
                // SessionDiagnosticsDataType, SessionSecurityDiagnosticsDataType and
                // SubscriptionDiagnosticsDataType each have their own id.
                case NodeIds.ProgramDiagnosticDataType_Encoding_DefaultBinary: EncodeProgramDiagnosticDataType((ProgramDiagnosticDataType)obj, stream); break;
                // SubscriptionAcknowledgement has its own case and can be written apart from
                // PublishRequest on the next line.
                case NodeIds.SubscriptionAcknowledgement_Encoding_DefaultBinary: EncodeSubscriptionAcknowledgement((SubscriptionAcknowledgement)obj, stream); break;
                case NodeIds.PublishRequest_Encoding_DefaultBinary: EncodePublishRequest((PublishRequest)obj, stream); break;
                case NodeIds.PublishResponse_Encoding_DefaultBinary: EncodePublishResponse((PublishResponse)obj, stream); break;
                // QueryDataSet has its own id, separate from the query messages. The QueryFirst
                // and QueryNext pairs that follow differ by one word and are not interchangeable.
                case NodeIds.QueryDataSet_Encoding_DefaultBinary: EncodeQueryDataSet((QueryDataSet)obj, stream); break;
                case NodeIds.QueryFirstRequest_Encoding_DefaultBinary: EncodeQueryFirstRequest((QueryFirstRequest)obj, stream); break;
                case NodeIds.QueryFirstResponse_Encoding_DefaultBinary: EncodeQueryFirstResponse((QueryFirstResponse)obj, stream); break;
                case NodeIds.QueryNextRequest_Encoding_DefaultBinary: EncodeQueryNextRequest((QueryNextRequest)obj, stream); break;
                case NodeIds.QueryNextResponse_Encoding_DefaultBinary: EncodeQueryNextResponse((QueryNextResponse)obj, stream); break;
                case NodeIds.Range_Encoding_DefaultBinary: EncodeRange((Range)obj, stream); break;
                // The read detail kinds for at-time, event, processed and raw-modified reads each
                // have their own id. The id passed decides which of the four encoders runs.
                case NodeIds.ReadAtTimeDetails_Encoding_DefaultBinary: EncodeReadAtTimeDetails((ReadAtTimeDetails)obj, stream); break;
                case NodeIds.ReadEventDetails_Encoding_DefaultBinary: EncodeReadEventDetails((ReadEventDetails)obj, stream); break;
                case NodeIds.ReadProcessedDetails_Encoding_DefaultBinary: EncodeReadProcessedDetails((ReadProcessedDetails)obj, stream); break;
                case NodeIds.ReadRawModifiedDetails_Encoding_DefaultBinary: EncodeReadRawModifiedDetails((ReadRawModifiedDetails)obj, stream); break;
                // ReadRequest and ReadResponse use their own ids. The ReadValueId case earlier is
                // a different kind, and these two ids never select it.
                case NodeIds.ReadRequest_Encoding_DefaultBinary: EncodeReadRequest((ReadRequest)obj, stream); break;
                case NodeIds.ReadResponse_Encoding_DefaultBinary: EncodeReadResponse((ReadResponse)obj, stream); break;
                // RegisteredServer, RegisterServerRequest and RegisterNodesRequest share a prefix,
                // but each has a distinct id and a distinct encoder.
                case NodeIds.RedundantServerDataType_Encoding_DefaultBinary: EncodeRedundantServerDataType((RedundantServerDataType)obj, stream); break;
                case NodeIds.ReferenceTypeAttributes_Encoding_DefaultBinary: EncodeReferenceTypeAttributes((ReferenceTypeAttributes)obj, stream); break;
                case NodeIds.ReferenceTypeNode_Encoding_DefaultBinary: EncodeReferenceTypeNode((ReferenceTypeNode)obj, stream); break;
                case NodeIds.RegisteredServer_Encoding_DefaultBinary: EncodeRegisteredServer((RegisteredServer)obj, stream); break;
                // RegisterNodes and UnregisterNodes are separate request and response pairs, and
                // each message is accepted only under its own id.
                case NodeIds.RegisterNodesRequest_Encoding_DefaultBinary: EncodeRegisterNodesRequest((RegisterNodesRequest)obj, stream); break;
                case NodeIds.RegisterNodesResponse_Encoding_DefaultBinary: EncodeRegisterNodesResponse((RegisterNodesResponse)obj, stream); break;
                case NodeIds.RegisterServerRequest_Encoding_DefaultBinary: EncodeRegisterServerRequest((RegisterServerRequest)obj, stream); break;
                case NodeIds.RegisterServerResponse_Encoding_DefaultBinary: EncodeRegisterServerResponse((RegisterServerResponse)obj, stream); break;
                case NodeIds.RepublishRequest_Encoding_DefaultBinary: EncodeRepublishRequest((RepublishRequest)obj, stream); break;
                case NodeIds.RepublishResponse_Encoding_DefaultBinary: EncodeRepublishResponse((RepublishResponse)obj, stream); break;
                case NodeIds.SamplingIntervalDiagnosticsDataType_Encoding_DefaultBinary: EncodeSamplingIntervalDiagnosticsDataType((SamplingIntervalDiagnosticsDataType)obj, stream); break;
                case NodeIds.SemanticChangeStructureDataType_Encoding_DefaultBinary: EncodeSemanticChangeStructureDataType((SemanticChangeStructureDataType)obj, stream); break;
                case NodeIds.ServerDiagnosticsSummaryDataType_Encoding_DefaultBinary: EncodeServerDiagnosticsSummaryDataType((ServerDiagnosticsSummaryDataType)obj, stream); break;
                case NodeIds.ServerStatusDataType_Encoding_DefaultBinary: EncodeServerStatusDataType((ServerStatusDataType)obj, stream); break;
                case NodeIds.ServiceCounterDataType_Encoding_DefaultBinary: EncodeServiceCounterDataType((ServiceCounterDataType)obj, stream); break;
                // ServiceFault is handled like any other message. Encode does nothing special for
                // faults, so a fault is written only when the caller passes this id.
                case NodeIds.ServiceFault_Encoding_DefaultBinary: EncodeServiceFault((ServiceFault)obj, stream); break;
                case NodeIds.SessionDiagnosticsDataType_Encoding_DefaultBinary: EncodeSessionDiagnosticsDataType((SessionDiagnosticsDataType)obj, stream); break;
                case NodeIds.SessionSecurityDiagnosticsDataType_Encoding_DefaultBinary: EncodeSessionSecurityDiagnosticsDataType((SessionSecurityDiagnosticsDataType)obj, stream); break;
                // SetMonitoringMode, SetPublishingMode and SetTriggering each have a request and a
                // response id, which makes six cases for the three services.
                case NodeIds.SetMonitoringModeRequest_Encoding_DefaultBinary: EncodeSetMonitoringModeRequest((SetMonitoringModeRequest)obj, stream); break;
                case NodeIds.SetMonitoringModeResponse_Encoding_DefaultBinary: EncodeSetMonitoringModeResponse((SetMonitoringModeResponse)obj, stream); break;
                case NodeIds.SetPublishingModeRequest_Encoding_DefaultBinary: EncodeSetPublishingModeRequest((SetPublishingModeRequest)obj, stream); break;
                case NodeIds.SetPublishingModeResponse_Encoding_DefaultBinary: EncodeSetPublishingModeResponse((SetPublishingModeResponse)obj, stream); break;
                case NodeIds.SetTriggeringRequest_Encoding_DefaultBinary: EncodeSetTriggeringRequest((SetTriggeringRequest)obj, stream); break;
                case NodeIds.SetTriggeringResponse_Encoding_DefaultBinary: EncodeSetTriggeringResponse((SetTriggeringResponse)obj, stream); break;
                // SupportedProfile and SoftwareCertificate are separate kinds from
                // SignedSoftwareCertificate near the top of the switch, and each id selects its
                // own encoder.
                case NodeIds.SupportedProfile_Encoding_DefaultBinary: EncodeSupportedProfile((SupportedProfile)obj, stream); break;
                case NodeIds.SoftwareCertificate_Encoding_DefaultBinary: EncodeSoftwareCertificate((SoftwareCertificate)obj, stream); break;
                case NodeIds.StatusChangeNotification_Encoding_DefaultBinary: EncodeStatusChangeNotification((StatusChangeNotification)obj, stream); break;
                case NodeIds.SubscriptionDiagnosticsDataType_Encoding_DefaultBinary: EncodeSubscriptionDiagnosticsDataType((SubscriptionDiagnosticsDataType)obj, stream); break;
                // TestStackEx and TestStack are separate request and response pairs. The Ex suffix
                // gives them different ids and different classes.
                case NodeIds.TestStackExRequest_Encoding_DefaultBinary: EncodeTestStackExRequest((TestStackExRequest)obj, stream); break;
                case NodeIds.TestStackExResponse_Encoding_DefaultBinary: EncodeTestStackExResponse((TestStackExResponse)obj, stream); break;
                case NodeIds.TestStackRequest_Encoding_DefaultBinary: EncodeTestStackRequest((TestStackRequest)obj, stream); break;
                case NodeIds.TestStackResponse_Encoding_DefaultBinary: EncodeTestStackResponse((TestStackResponse)obj, stream); break;
                // TransferResult can be written alone, apart from the TransferSubscriptions
                // messages that follow it.
                case NodeIds.TransferResult_Encoding_DefaultBinary: EncodeTransferResult((TransferResult)obj, stream); break;
                case NodeIds.TransferSubscriptionsRequest_Encoding_DefaultBinary: EncodeTransferSubscriptionsRequest((TransferSubscriptionsRequest)obj, stream); break;
                case NodeIds.TransferSubscriptionsResponse_Encoding_DefaultBinary: EncodeTransferSubscriptionsResponse((TransferSubscriptionsResponse)obj, stream); break;
                // The TranslateBrowsePathsToNodeIds pair is separate from the BrowsePath kinds
                // earlier, and each case writes only its own class.
                case NodeIds.TranslateBrowsePathsToNodeIdsRequest_Encoding_DefaultBinary: EncodeTranslateBrowsePathsToNodeIdsRequest((TranslateBrowsePathsToNodeIdsRequest)obj, stream); break;
                case NodeIds.TranslateBrowsePathsToNodeIdsResponse_Encoding_DefaultBinary: EncodeTranslateBrowsePathsToNodeIdsResponse((TranslateBrowsePathsToNodeIdsResponse)obj, stream); break;
                case NodeIds.UnregisterNodesRequest_Encoding_DefaultBinary: EncodeUnregisterNodesRequest((UnregisterNodesRequest)obj, stream); break;
                case NodeIds.UnregisterNodesResponse_Encoding_DefaultBinary: EncodeUnregisterNodesResponse((UnregisterNodesResponse)obj, stream); break;
                // An object of UpdateDataDetails or UpdateEventDetails passes the
                // HistoryUpdateDetails cast only if its class derives from HistoryUpdateDetails.
                // Otherwise that base id throws for it.
                case NodeIds.UpdateDataDetails_Encoding_DefaultBinary: EncodeUpdateDataDetails((UpdateDataDetails)obj, stream); break;
                case NodeIds.UpdateEventDetails_Encoding_DefaultBinary: EncodeUpdateEventDetails((UpdateEventDetails)obj, stream); break;
                // The cast also succeeds for subclasses of UserIdentityToken, so a derived token
                // sent under this id goes through the base encoder. To pick a subclass's own
                // encoder, the caller has to pass the subclass id, as in the cases that follow.
                case NodeIds.UserIdentityToken_Encoding_DefaultBinary: EncodeUserIdentityToken((UserIdentityToken)obj, stream); break;
                // The anonymous, user-name, issued and X509 tokens each have their own id and
                // encoder. The id chosen here, not the runtime class of obj, decides which fields
                // reach the stream.
                case NodeIds.AnonymousIdentityToken_Encoding_DefaultBinary: EncodeAnonymousIdentityToken((AnonymousIdentityToken)obj, stream); break;
                // The cast here requires UserNameIdentityToken or a subclass of it. A plain
                // UserIdentityToken sent under this id throws InvalidCastException.
                case NodeIds.UserNameIdentityToken_Encoding_DefaultBinary: EncodeUserNameIdentityToken((UserNameIdentityToken)obj, stream); break;
                // VariableAttributes and VariableTypeAttributes differ by one word, and so do
                // VariableNode and VariableTypeNode. Each of the four goes to its own encoder.
                case NodeIds.VariableAttributes_Encoding_DefaultBinary: EncodeVariableAttributes((VariableAttributes)obj, stream); break;
                case NodeIds.VariableNode_Encoding_DefaultBinary: EncodeVariableNode((VariableNode)obj, stream); break;
                case NodeIds.VariableTypeAttributes_Encoding_DefaultBinary: EncodeVariableTypeAttributes((VariableTypeAttributes)obj, stream); break;
                case NodeIds.VariableTypeNode_Encoding_DefaultBinary: EncodeVariableTypeNode((VariableTypeNode)obj, stream); break;
                case NodeIds.ViewAttributes_Encoding_DefaultBinary: EncodeViewAttributes((ViewAttributes)obj, stream); break;
                case NodeIds.ViewNode_Encoding_DefaultBinary: EncodeViewNode((ViewNode)obj, stream); break;
                // WriteValue can be encoded alone. WriteRequest and WriteResponse on the next two
                // lines have their own ids.
                case NodeIds.WriteValue_Encoding_DefaultBinary: EncodeWriteValue((WriteValue)obj, stream); break;
                case NodeIds.WriteRequest_Encoding_DefaultBinary: EncodeWriteRequest((WriteRequest)obj, stream); break;
                case NodeIds.WriteResponse_Encoding_DefaultBinary: EncodeWriteResponse((WriteResponse)obj, stream); break;
                // IssuedIdentityToken and X509IdentityToken sit apart from the other token kinds,
                // but like every label they match only their own ids.
                case NodeIds.IssuedIdentityToken_Encoding_DefaultBinary: EncodeIssuedIdentityToken((IssuedIdentityToken)obj, stream); break;
                case NodeIds.X509IdentityToken_Encoding_DefaultBinary: EncodeX509IdentityToken((X509IdentityToken)obj, stream); break;
                // The scalar cases unbox, and unboxing demands the exact boxed type. A boxed int
                // passed as Int16, or a boxed short passed as Int32, throws InvalidCastException
                // instead of converting. A null obj throws NullReferenceException on any of these
                // value-type cases.
                case NodeIds.Boolean: EncodeBoolean((bool)obj, stream); break;
                // Unboxing to sbyte needs a boxed sbyte. (object)(sbyte)-1 works, while a bare -1
                // boxes as int and throws here.
                case NodeIds.SByte: EncodeSByte((sbyte)obj, stream); break;
                // A boxed int holding 200 throws under this id. The caller has to box (byte)200
                // for the unbox to succeed.
                case NodeIds.Byte: EncodeByte((byte)obj, stream); break;
                // (object)(short)12 unboxes here, but (object)12 is a boxed int and fails. No
                // range check runs, because no conversion takes place.
                case NodeIds.Int16: EncodeInt16((short)obj, stream); break;
                case NodeIds.UInt16: EncodeUInt16((ushort)obj, stream); break;
                // A boxed long throws here, even 5L. A value held as long has to be narrowed to
                // int before it is boxed.
                case NodeIds.Int32: EncodeInt32((int)obj, stream); break;
                // (object)7u unboxes here. (object)7L is a boxed long and throws, even though 7
                // fits in uint.
                case NodeIds.UInt32: EncodeUInt32((uint)obj, stream); break;
                // (object)1L unboxes to long, while (object)1 is a boxed int and throws even
                // though the value would fit.
                case NodeIds.Int64: EncodeInt64((long)obj, stream); break;
                // A literal such as 10UL boxes as ulong and works. A bare 10 boxes as int and
                // throws.
                case NodeIds.UInt64: EncodeUInt64((ulong)obj, stream); break;
                // The Float kind maps to EncodeSingle, because the .NET float is System.Single. A
                // boxed double here fails the unbox, so a caller holding a double has to narrow it
                // to float first.
                case NodeIds.Float: EncodeSingle((float)obj, stream); break;
                // A boxed float such as 1.5f throws here even though a double can hold it exactly.
                // A boxed int or decimal fails in the same way.
                case NodeIds.Double: EncodeDouble((double)obj, stream); break;
                // A reference-type cast: null passes through to EncodeString, while any non-string
                // object throws InvalidCastException.
                case NodeIds.String: EncodeString((string)obj, stream); break;
                // System.DateTime is written out in full, because the bare name DateTime inside
                // this switch sits next to the enum member NodeIds.DateTime. Writing it in full
                // keeps the cast bound to the framework struct. Null obj throws when unboxed.
                case NodeIds.DateTime: EncodeDateTime((System.DateTime)obj, stream); break;
                // Written as System.Guid for the same reason as DateTime. The value is a struct,
                // so null obj throws when unboxed rather than reaching the encoder.
                case NodeIds.Guid: EncodeGuid((System.Guid)obj, stream); break;
                // ByteString is carried as a plain byte[]. The cast lets null through, so a null
                // array reaches EncodeByteString unchanged, and whatever that method does with
                // null decides the output.
                case NodeIds.ByteString: EncodeByteString((byte[])obj, stream); break;
                // The cast is qualified as Opc.Types.XmlElement because both System.Xml and
                // Opc.Types are imported, and the bare name XmlElement would be ambiguous and fail
                // to compile. A System.Xml.XmlElement passed here throws InvalidCastException.
                case NodeIds.XmlElement: EncodeXmlElement((Opc.Types.XmlElement)obj, stream); break;
                // NodeId, ExpandedNodeId, QualifiedName and LocalizedText use their plain type
                // ids, like the scalars. A structure id with the same name would not match these
                // cases.
                case NodeIds.NodeId: EncodeNodeId((NodeId)obj, stream); break;
                // Whether a null obj reaches EncodeExpandedNodeId depends on the kind of type. If
                // ExpandedNodeId is a class, the cast passes null through; if it is a struct, the
                // unbox throws NullReferenceException.
                case NodeIds.ExpandedNodeId: EncodeExpandedNodeId((ExpandedNodeId)obj, stream); break;
                // A string passed under the QualifiedName or LocalizedText id is not turned into
                // either type. A cast from object applies no user-defined conversion, so it throws
                // unless obj already has the named type.
                case NodeIds.QualifiedName: EncodeQualifiedName((QualifiedName)obj, stream); break;
                case NodeIds.LocalizedText: EncodeLocalizedText((LocalizedText)obj, stream); break;
                // The ExtensionObject case encodes the wrapper object itself. Any body it carries
                // is that type's own concern, and this switch adds no length or type prefix of its
                // own.
                case NodeIds.ExtensionObject: EncodeExtensionObject((ExtensionObject)obj, stream); break;
                // A Variant passed under the DataValue id throws at the cast. The two kinds are
                // never converted into each other here.
                case NodeIds.DataValue: EncodeDataValue((DataValue)obj, stream); break;
                // Variant and DataValue go through their own encoders under their plain ids. If
                // those encoders call back into this method for their contents, the exact unboxing
                // rules above apply to the values they hold.
                case NodeIds.Variant: EncodeVariant((Variant)obj, stream); break;
                // DiagnosticInfo is selected by its plain id, like the other built-in kinds, not
                // by an encoding id.
                case NodeIds.DiagnosticInfo: EncodeDiagnosticInfo((DiagnosticInfo)obj, stream); break;
                // These two encoding ids come after the built-in kinds, unlike the others. Case
                // order has no effect on matching, because C# requires every label to be distinct
                // and compares only for equality.
                case NodeIds.EventNotification_Encoding_DefaultBinary: EncodeEventNotification((EventNotification)obj, stream); break;
                // DataTypeDefinition is matched only under its encoding id. An object of that
                // class sent under any other id either fails that case's cast or reaches the
                // default below.
                case NodeIds.DataTypeDefinition_Encoding_DefaultBinary: EncodeDataTypeDefinition((DataTypeDefinition)obj, stream); break;
                // Unknown kinds are rejected before any byte is written, so the stream is left
                // untouched. The plain Exception type gives callers nothing narrower to catch; any
                // handler here has to catch Exception and tell it apart by message.
                default: throw new Exception("Type not supported");
            }
        }
    }
}

/*
 * Resolves a protocol node identifier, given as a NodeIds enum member, to the CLR type that
 * represents it, so code holding only an identifier can learn which class to build or expect. The
 * single static method is a flat switch with two groups of cases: structures are matched by their
 * default-binary encoding identifiers, and built-in data types are matched by their own
 * identifiers and mapped to CLR primitives or to library types. Any member without a case yields
 * null. The lookup keeps no state, needs no order of calls, and each call depends only on its
 * argument.
 */
using System;
using Opc.Types;
using System.Xml.Serialization;

namespace  Opc.Serializing
{

    public partial class Serialize
    {


        /// <summary>
        /// Returns the Type listed for objtype, or null when objtype has no case. The method reads
        /// no fields and writes nothing, so repeated calls with the same argument always give the
        /// same result. Example: ConvertToType(NodeIds.Int32) returns typeof(int), and
        /// ConvertToType(NodeIds.ReadRequest_Encoding_DefaultBinary) returns typeof(ReadRequest).
        /// </summary>
        public static  System.Type ConvertToType(NodeIds objtype)
        {
            // Every case returns directly, so there is no fall-through and the order of cases has
            // no effect on the result. C# rejects two case labels with the same constant value at
            // compile time, so each enum value maps to at most one type. Supporting another type
            // means adding one case with the matching enum member.
            switch (objtype)
            {

                // This case stands ahead of the main run but works like every other structure
                // case: the DataTypeDefinition binary encoding id yields
                // typeof(DataTypeDefinition).
                case NodeIds.DataTypeDefinition_Encoding_DefaultBinary: return typeof(DataTypeDefinition);

                // From here on, each structure is matched by its _Encoding_DefaultBinary member
                // and by no other identifier of the same structure. A caller must therefore pass
                // the binary encoding id; RequestHeader_Encoding_DefaultBinary returns
                // typeof(RequestHeader).
                case NodeIds.RequestHeader_Encoding_DefaultBinary:
                    return typeof(RequestHeader);
                case NodeIds.SignatureData_Encoding_DefaultBinary:
                    return typeof(SignatureData);
                case NodeIds.SignedSoftwareCertificate_Encoding_DefaultBinary:
                    return typeof(SignedSoftwareCertificate);
                // Request and response messages have separate encoding ids and separate cases, so
                // the ActivateSessionRequest id never resolves to ActivateSessionResponse. The
                // direction of a message is decided only by which member is passed in.
                case NodeIds.ActivateSessionRequest_Encoding_DefaultBinary:
                    return typeof(ActivateSessionRequest);
                case NodeIds.ResponseHeader_Encoding_DefaultBinary:
                    return typeof(ResponseHeader);
                case NodeIds.ActivateSessionResponse_Encoding_DefaultBinary:
                    return typeof(ActivateSessionResponse);
                // Element types carried inside requests, such as AddNodesItem, and per-item
                // outcomes, such as AddNodesResult, have their own cases next to the messages that
                // carry them. Each nested structure can therefore be resolved on its own.
                case NodeIds.AddNodesItem_Encoding_DefaultBinary:
                    return typeof(AddNodesItem);
                case NodeIds.AddNodesRequest_Encoding_DefaultBinary:
                    return typeof(AddNodesRequest);
                case NodeIds.AddNodesResult_Encoding_DefaultBinary:
                    return typeof(AddNodesResult);
                case NodeIds.AddNodesResponse_Encoding_DefaultBinary:
                    return typeof(AddNodesResponse);
                case NodeIds.AddReferencesItem_Encoding_DefaultBinary:
                    return typeof(AddReferencesItem);
                case NodeIds.AddReferencesRequest_Encoding_DefaultBinary:
                    return typeof(AddReferencesRequest);
                case NodeIds.AddReferencesResponse_Encoding_DefaultBinary:
                    return typeof(AddReferencesResponse);
                case NodeIds.AggregateFilter_Encoding_DefaultBinary:
                    return typeof(AggregateFilter);
                case NodeIds.AggregateFilterResult_Encoding_DefaultBinary:
                    return typeof(AggregateFilterResult);
                // Data structures that are not service messages, such as Annotation,
                // ApplicationDescription and Argument, resolve the same way. The switch makes no
                // distinction between messages and the payload structures inside them.
                case NodeIds.Annotation_Encoding_DefaultBinary:
                    return typeof(Annotation);
                case NodeIds.ApplicationDescription_Encoding_DefaultBinary:
                    return typeof(ApplicationDescription);
                case NodeIds.Argument_Encoding_DefaultBinary:
                    return typeof(Argument);
                // Test structures such as ArrayTestType are mapped like any other type, so passing
                // their encoding ids returns a non-null type.
                case NodeIds.ArrayTestType_Encoding_DefaultBinary:
                    return typeof(ArrayTestType);
                // RelativePathElement and RelativePath are separate entries, so the element and
                // the path that holds it can each be resolved by its own encoding id.
                case NodeIds.RelativePathElement_Encoding_DefaultBinary:
                    return typeof(RelativePathElement);
                case NodeIds.RelativePath_Encoding_DefaultBinary:
                    return typeof(RelativePath);
                // Each filter operand structure (AttributeOperand here, and ElementOperand,
                // SimpleAttributeOperand and LiteralOperand further down) has its own case. An
                // operand id resolves to the specific class named for it.
                case NodeIds.AttributeOperand_Encoding_DefaultBinary:
                    return typeof(AttributeOperand);
                case NodeIds.BrowseDescription_Encoding_DefaultBinary:
                    return typeof(BrowseDescription);
                // BrowseNextRequest and BrowseNextResponse appear before BrowseRequest and
                // BrowseResponse. Lookup is by constant value, so this placement changes nothing.
                case NodeIds.BrowseNextRequest_Encoding_DefaultBinary:
                    return typeof(BrowseNextRequest);
                case NodeIds.ReferenceDescription_Encoding_DefaultBinary:
                    return typeof(ReferenceDescription);
                case NodeIds.BrowseResult_Encoding_DefaultBinary:
                    return typeof(BrowseResult);
                case NodeIds.BrowseNextResponse_Encoding_DefaultBinary:
                    return typeof(BrowseNextResponse);
                // BrowsePath, BrowsePathTarget and BrowsePathResult are three distinct ids giving
                // three distinct types. A path result id does not return the path type.
                case NodeIds.BrowsePath_Encoding_DefaultBinary:
                    return typeof(BrowsePath);
                case NodeIds.BrowsePathTarget_Encoding_DefaultBinary:
                    return typeof(BrowsePathTarget);
                case NodeIds.BrowsePathResult_Encoding_DefaultBinary:
                    return typeof(BrowsePathResult);
                case NodeIds.ViewDescription_Encoding_DefaultBinary:
                    return typeof(ViewDescription);
                case NodeIds.BrowseRequest_Encoding_DefaultBinary:
                    return typeof(BrowseRequest);
                case NodeIds.BrowseResponse_Encoding_DefaultBinary:
                    return typeof(BrowseResponse);
                // BuildInfo is a plain data structure placed among the service messages. It
                // resolves like them.
                case NodeIds.BuildInfo_Encoding_DefaultBinary:
                    return typeof(BuildInfo);
                // The per-method CallMethodRequest and CallMethodResult are listed apart from the
                // enclosing CallRequest and CallResponse. The method id and the whole-call id give
                // different types.
                case NodeIds.CallMethodRequest_Encoding_DefaultBinary:
                    return typeof(CallMethodRequest);
                case NodeIds.CallMethodResult_Encoding_DefaultBinary:
                    return typeof(CallMethodResult);
                case NodeIds.CallRequest_Encoding_DefaultBinary:
                    return typeof(CallRequest);
                case NodeIds.CallResponse_Encoding_DefaultBinary:
                    return typeof(CallResponse);
                case NodeIds.CancelRequest_Encoding_DefaultBinary:
                    return typeof(CancelRequest);
                case NodeIds.CancelResponse_Encoding_DefaultBinary:
                    return typeof(CancelResponse);
                // Secure channel messages and the ChannelSecurityToken structure are resolved here
                // like session messages. The method does not distinguish which protocol layer a
                // type belongs to.
                case NodeIds.ChannelSecurityToken_Encoding_DefaultBinary:
                    return typeof(ChannelSecurityToken);
                case NodeIds.CloseSecureChannelRequest_Encoding_DefaultBinary:
                    return typeof(CloseSecureChannelRequest);
                case NodeIds.CloseSecureChannelResponse_Encoding_DefaultBinary:
                    return typeof(CloseSecureChannelResponse);
                case NodeIds.CloseSessionRequest_Encoding_DefaultBinary:
                    return typeof(CloseSessionRequest);
                case NodeIds.CloseSessionResponse_Encoding_DefaultBinary:
                    return typeof(CloseSessionResponse);
                // ScalarTestType and CompositeTestType sit here, while ArrayTestType appears
                // earlier. The grouping has no effect on lookup.
                case NodeIds.ScalarTestType_Encoding_DefaultBinary:
                    return typeof(ScalarTestType);
                case NodeIds.CompositeTestType_Encoding_DefaultBinary:
                    return typeof(CompositeTestType);
                // ContentFilterElement, ContentFilter and their result structures map one to one.
                // A ContentFilterResult id resolves to ContentFilterResult, not to ContentFilter.
                case NodeIds.ContentFilterElement_Encoding_DefaultBinary:
                    return typeof(ContentFilterElement);
                case NodeIds.ContentFilter_Encoding_DefaultBinary:
                    return typeof(ContentFilter);
                case NodeIds.ContentFilterElementResult_Encoding_DefaultBinary:
                    return typeof(ContentFilterElementResult);
                case NodeIds.ContentFilterResult_Encoding_DefaultBinary:
                    return typeof(ContentFilterResult);
                // ReadValueId and MonitoringParameters come just before the monitored-item
                // messages that contain them. Each still has its own encoding id and its own case.
                case NodeIds.ReadValueId_Encoding_DefaultBinary:
                    return typeof(ReadValueId);
                case NodeIds.MonitoringParameters_Encoding_DefaultBinary:
                    return typeof(MonitoringParameters);
                case NodeIds.MonitoredItemCreateRequest_Encoding_DefaultBinary:
                    return typeof(MonitoredItemCreateRequest);
                case NodeIds.CreateMonitoredItemsRequest_Encoding_DefaultBinary:
                    return typeof(CreateMonitoredItemsRequest);
                case NodeIds.MonitoredItemCreateResult_Encoding_DefaultBinary:
                    return typeof(MonitoredItemCreateResult);
                case NodeIds.CreateMonitoredItemsResponse_Encoding_DefaultBinary:
                    return typeof(CreateMonitoredItemsResponse);
                // UserTokenPolicy and EndpointDescription sit between the session request and
                // response. Each is resolved independently of the messages around it.
                case NodeIds.CreateSessionRequest_Encoding_DefaultBinary:
                    return typeof(CreateSessionRequest);
                case NodeIds.UserTokenPolicy_Encoding_DefaultBinary:
                    return typeof(UserTokenPolicy);
                case NodeIds.EndpointDescription_Encoding_DefaultBinary:
                    return typeof(EndpointDescription);
                case NodeIds.CreateSessionResponse_Encoding_DefaultBinary:
                    return typeof(CreateSessionResponse);
                case NodeIds.CreateSubscriptionRequest_Encoding_DefaultBinary:
                    return typeof(CreateSubscriptionRequest);
                case NodeIds.CreateSubscriptionResponse_Encoding_DefaultBinary:
                    return typeof(CreateSubscriptionResponse);
                // The DataChangeFilter, MonitoredItemNotification and DataChangeNotification ids
                // each yield their own class. A notification id never resolves to the filter type.
                case NodeIds.DataChangeFilter_Encoding_DefaultBinary:
                    return typeof(DataChangeFilter);
                case NodeIds.MonitoredItemNotification_Encoding_DefaultBinary:
                    return typeof(MonitoredItemNotification);
                case NodeIds.DataChangeNotification_Encoding_DefaultBinary:
                    return typeof(DataChangeNotification);
                // The attribute structures, such as DataTypeAttributes, and the node classes, such
                // as DataTypeNode, have separate ids. The two ids give two different types.
                case NodeIds.DataTypeAttributes_Encoding_DefaultBinary:
                    return typeof(DataTypeAttributes);
                case NodeIds.ReferenceNode_Encoding_DefaultBinary:
                    return typeof(ReferenceNode);
                case NodeIds.DataTypeNode_Encoding_DefaultBinary:
                    return typeof(DataTypeNode);
                // DeleteAtTimeDetails, DeleteEventDetails and DeleteRawModifiedDetails are
                // separate cases. The exact details class is chosen by the id alone.
                case NodeIds.DeleteAtTimeDetails_Encoding_DefaultBinary:
                    return typeof(DeleteAtTimeDetails);
                case NodeIds.DeleteEventDetails_Encoding_DefaultBinary:
                    return typeof(DeleteEventDetails);
                case NodeIds.DeleteMonitoredItemsRequest_Encoding_DefaultBinary:
                    return typeof(DeleteMonitoredItemsRequest);
                case NodeIds.DeleteMonitoredItemsResponse_Encoding_DefaultBinary:
                    return typeof(DeleteMonitoredItemsResponse);
                // DeleteNodesItem and the DeleteNodes messages follow the same item, request and
                // response pattern as the AddNodes cases above.
                case NodeIds.DeleteNodesItem_Encoding_DefaultBinary:
                    return typeof(DeleteNodesItem);
                case NodeIds.DeleteNodesRequest_Encoding_DefaultBinary:
                    return typeof(DeleteNodesRequest);
                case NodeIds.DeleteNodesResponse_Encoding_DefaultBinary:
                    return typeof(DeleteNodesResponse);
                case NodeIds.DeleteRawModifiedDetails_Encoding_DefaultBinary:
                    return typeof(DeleteRawModifiedDetails);
                case NodeIds.DeleteReferencesItem_Encoding_DefaultBinary:
                    return typeof(DeleteReferencesItem);
                case NodeIds.DeleteReferencesRequest_Encoding_DefaultBinary:
                    return typeof(DeleteReferencesRequest);
                case NodeIds.DeleteReferencesResponse_Encoding_DefaultBinary:
                    return typeof(DeleteReferencesResponse);
                case NodeIds.DeleteSubscriptionsRequest_Encoding_DefaultBinary:
                    return typeof(DeleteSubscriptionsRequest);
                case NodeIds.DeleteSubscriptionsResponse_Encoding_DefaultBinary:
                    return typeof(DeleteSubscriptionsResponse);
                case NodeIds.ElementOperand_Encoding_DefaultBinary:
                    return typeof(ElementOperand);
                // EndpointConfiguration and EUInformation are configuration and engineering-unit
                // structures, resolved like any message type.
                case NodeIds.EndpointConfiguration_Encoding_DefaultBinary:
                    return typeof(EndpointConfiguration);
                case NodeIds.EUInformation_Encoding_DefaultBinary:
                    return typeof(EUInformation);
                case NodeIds.EventFieldList_Encoding_DefaultBinary:
                    return typeof(EventFieldList);
                case NodeIds.SimpleAttributeOperand_Encoding_DefaultBinary:
                    return typeof(SimpleAttributeOperand);
                case NodeIds.EventFilter_Encoding_DefaultBinary:
                    return typeof(EventFilter);
                case NodeIds.EventFilterResult_Encoding_DefaultBinary:
                    return typeof(EventFilterResult);
                // The FindServers and GetEndpoints ids map to their request and response classes
                // like the session messages. No case here depends on connection state.
                case NodeIds.FindServersRequest_Encoding_DefaultBinary:
                    return typeof(FindServersRequest);
                case NodeIds.FindServersResponse_Encoding_DefaultBinary:
                    return typeof(FindServersResponse);
                case NodeIds.GetEndpointsRequest_Encoding_DefaultBinary:
                    return typeof(GetEndpointsRequest);
                case NodeIds.GetEndpointsResponse_Encoding_DefaultBinary:
                    return typeof(GetEndpointsResponse);
                // HistoryData and HistoryEvent are separate result payloads. The id decides
                // whether data or event history is returned as the type.
                case NodeIds.HistoryData_Encoding_DefaultBinary:
                    return typeof(HistoryData);
                case NodeIds.HistoryEvent_Encoding_DefaultBinary:
                    return typeof(HistoryEvent);
                case NodeIds.HistoryReadValueId_Encoding_DefaultBinary:
                    return typeof(HistoryReadValueId);
                case NodeIds.HistoryReadRequest_Encoding_DefaultBinary:
                    return typeof(HistoryReadRequest);
                case NodeIds.HistoryReadResult_Encoding_DefaultBinary:
                    return typeof(HistoryReadResult);
                case NodeIds.HistoryReadResponse_Encoding_DefaultBinary:
                    return typeof(HistoryReadResponse);
                // HistoryUpdateDetails has its own case, apart from the UpdateDataDetails and
                // UpdateEventDetails cases further down. Each of these ids returns a different
                // type.
                case NodeIds.HistoryUpdateDetails_Encoding_DefaultBinary:
                    return typeof(HistoryUpdateDetails);
                case NodeIds.HistoryUpdateRequest_Encoding_DefaultBinary:
                    return typeof(HistoryUpdateRequest);
                case NodeIds.HistoryUpdateResult_Encoding_DefaultBinary:
                    return typeof(HistoryUpdateResult);
                case NodeIds.HistoryUpdateResponse_Encoding_DefaultBinary:
                    return typeof(HistoryUpdateResponse);
                case NodeIds.LiteralOperand_Encoding_DefaultBinary:
                    return typeof(LiteralOperand);
                // MethodAttributes and MethodNode follow the same split as the other attribute and
                // node pairs: two ids, two types.
                case NodeIds.MethodAttributes_Encoding_DefaultBinary:
                    return typeof(MethodAttributes);
                case NodeIds.MethodNode_Encoding_DefaultBinary:
                    return typeof(MethodNode);
                case NodeIds.ModelChangeStructureDataType_Encoding_DefaultBinary:
                    return typeof(ModelChangeStructureDataType);
                case NodeIds.MonitoredItemModifyRequest_Encoding_DefaultBinary:
                    return typeof(MonitoredItemModifyRequest);
                case NodeIds.ModifyMonitoredItemsRequest_Encoding_DefaultBinary:
                    return typeof(ModifyMonitoredItemsRequest);
                case NodeIds.MonitoredItemModifyResult_Encoding_DefaultBinary:
                    return typeof(MonitoredItemModifyResult);
                case NodeIds.ModifyMonitoredItemsResponse_Encoding_DefaultBinary:
                    return typeof(ModifyMonitoredItemsResponse);
                case NodeIds.ModifySubscriptionRequest_Encoding_DefaultBinary:
                    return typeof(ModifySubscriptionRequest);
                case NodeIds.ModifySubscriptionResponse_Encoding_DefaultBinary:
                    return typeof(ModifySubscriptionResponse);
                // Node and NodeAttributes are the general forms, and the specific node and
                // attribute classes each have their own ids elsewhere in this switch. Passing the
                // Node id returns typeof(Node), not a more specific class.
                case NodeIds.Node_Encoding_DefaultBinary:
                    return typeof(Node);
                case NodeIds.NodeAttributes_Encoding_DefaultBinary:
                    return typeof(NodeAttributes);
                case NodeIds.NodeReference_Encoding_DefaultBinary:
                    return typeof(NodeReference);
                case NodeIds.QueryDataDescription_Encoding_DefaultBinary:
                    return typeof(QueryDataDescription);
                case NodeIds.NodeTypeDescription_Encoding_DefaultBinary:
                    return typeof(NodeTypeDescription);
                // NotificationMessage is the container structure delivered with publish responses,
                // and here it resolves by its own id.
                case NodeIds.NotificationMessage_Encoding_DefaultBinary:
                    return typeof(NotificationMessage);
                case NodeIds.ObjectAttributes_Encoding_DefaultBinary:
                    return typeof(ObjectAttributes);
                case NodeIds.ObjectNode_Encoding_DefaultBinary:
                    return typeof(ObjectNode);
                case NodeIds.ObjectTypeAttributes_Encoding_DefaultBinary:
                    return typeof(ObjectTypeAttributes);
                case NodeIds.ObjectTypeNode_Encoding_DefaultBinary:
                    return typeof(ObjectTypeNode);
                // OpenSecureChannelRequest and OpenSecureChannelResponse complete the channel
                // messages, matching the close pair above.
                case NodeIds.OpenSecureChannelRequest_Encoding_DefaultBinary:
                    return typeof(OpenSecureChannelRequest);
                case NodeIds.OpenSecureChannelResponse_Encoding_DefaultBinary:
                    return typeof(OpenSecureChannelResponse);
                // ParsingResult and StatusResult are result structures that appear inside larger
                // responses. Their ids resolve them directly.
                case NodeIds.ParsingResult_Encoding_DefaultBinary:
                    return typeof(ParsingResult);
                case NodeIds.StatusResult_Encoding_DefaultBinary:
                    return typeof(StatusResult);
                case NodeIds.ProgramDiagnosticDataType_Encoding_DefaultBinary:
                    return typeof(ProgramDiagnosticDataType);
                case NodeIds.SubscriptionAcknowledgement_Encoding_DefaultBinary:
                    return typeof(SubscriptionAcknowledgement);
                // SubscriptionAcknowledgement, PublishRequest and PublishResponse are three
                // separate cases. An acknowledgement id yields the acknowledgement type, not the
                // request that carries it.
                case NodeIds.PublishRequest_Encoding_DefaultBinary:
                    return typeof(PublishRequest);
                case NodeIds.PublishResponse_Encoding_DefaultBinary:
                    return typeof(PublishResponse);
                // QueryDataSet and the QueryFirst and QueryNext messages map like the browse
                // pairs. The first and next forms stay separate types.
                case NodeIds.QueryDataSet_Encoding_DefaultBinary:
                    return typeof(QueryDataSet);
                case NodeIds.QueryFirstRequest_Encoding_DefaultBinary:
                    return typeof(QueryFirstRequest);
                case NodeIds.QueryFirstResponse_Encoding_DefaultBinary:
                    return typeof(QueryFirstResponse);
                case NodeIds.QueryNextRequest_Encoding_DefaultBinary:
                    return typeof(QueryNextRequest);
                case NodeIds.QueryNextResponse_Encoding_DefaultBinary:
                    return typeof(QueryNextResponse);
                case NodeIds.Range_Encoding_DefaultBinary:
                    return typeof(Range);
                // The four read-details ids each select a different details class. The type tells
                // the caller which kind of history read was requested.
                case NodeIds.ReadAtTimeDetails_Encoding_DefaultBinary:
                    return typeof(ReadAtTimeDetails);
                case NodeIds.ReadEventDetails_Encoding_DefaultBinary:
                    return typeof(ReadEventDetails);
                case NodeIds.ReadProcessedDetails_Encoding_DefaultBinary:
                    return typeof(ReadProcessedDetails);
                case NodeIds.ReadRawModifiedDetails_Encoding_DefaultBinary:
                    return typeof(ReadRawModifiedDetails);
                case NodeIds.ReadRequest_Encoding_DefaultBinary:
                    return typeof(ReadRequest);
                case NodeIds.ReadResponse_Encoding_DefaultBinary:
                    return typeof(ReadResponse);
                // RedundantServerDataType is a plain diagnostic structure resolved by its encoding
                // id.
                case NodeIds.RedundantServerDataType_Encoding_DefaultBinary:
                    return typeof(RedundantServerDataType);
                case NodeIds.ReferenceTypeAttributes_Encoding_DefaultBinary:
                    return typeof(ReferenceTypeAttributes);
                case NodeIds.ReferenceTypeNode_Encoding_DefaultBinary:
                    return typeof(ReferenceTypeNode);
                // RegisteredServer and the RegisterServer messages are separate from the
                // RegisterNodes messages. The shared prefix has no bearing on lookup.
                case NodeIds.RegisteredServer_Encoding_DefaultBinary:
                    return typeof(RegisteredServer);
                case NodeIds.RegisterNodesRequest_Encoding_DefaultBinary:
                    return typeof(RegisterNodesRequest);
                case NodeIds.RegisterNodesResponse_Encoding_DefaultBinary:
                    return typeof(RegisterNodesResponse);
                case NodeIds.RegisterServerRequest_Encoding_DefaultBinary:
                    return typeof(RegisterServerRequest);
                case NodeIds.RegisterServerResponse_Encoding_DefaultBinary:
                    return typeof(RegisterServerResponse);
                case NodeIds.RepublishRequest_Encoding_DefaultBinary:
                    return typeof(RepublishRequest);
                case NodeIds.RepublishResponse_Encoding_DefaultBinary:
                    return typeof(RepublishResponse);
                // The change-structure, diagnostics and status data types are payload structures
                // and resolve like message types.
                case NodeIds.SemanticChangeStructureDataType_Encoding_DefaultBinary:
                    return typeof(SemanticChangeStructureDataType);
                case NodeIds.ServerDiagnosticsSummaryDataType_Encoding_DefaultBinary:
                    return typeof(ServerDiagnosticsSummaryDataType);
                case NodeIds.ServerStatusDataType_Encoding_DefaultBinary:
                    return typeof(ServerStatusDataType);
                case NodeIds.ServiceCounterDataType_Encoding_DefaultBinary:
                    return typeof(ServiceCounterDataType);
                // ServiceFault has its own id, so a fault resolves to ServiceFault instead of the
                // response type a caller might expect. The returned type is what tells a fault
                // apart from a normal response.
                case NodeIds.ServiceFault_Encoding_DefaultBinary:
                    return typeof(ServiceFault);
                case NodeIds.SessionDiagnosticsDataType_Encoding_DefaultBinary:
                    return typeof(SessionDiagnosticsDataType);
                case NodeIds.SessionSecurityDiagnosticsDataType_Encoding_DefaultBinary:
                    return typeof(SessionSecurityDiagnosticsDataType);
                // The SetMonitoringMode, SetPublishingMode and SetTriggering pairs each resolve
                // request and response separately.
                case NodeIds.SetMonitoringModeRequest_Encoding_DefaultBinary:
                    return typeof(SetMonitoringModeRequest);
                case NodeIds.SetMonitoringModeResponse_Encoding_DefaultBinary:
                    return typeof(SetMonitoringModeResponse);
                case NodeIds.SetPublishingModeRequest_Encoding_DefaultBinary:
                    return typeof(SetPublishingModeRequest);
                case NodeIds.SetPublishingModeResponse_Encoding_DefaultBinary:
                    return typeof(SetPublishingModeResponse);
                case NodeIds.SetTriggeringRequest_Encoding_DefaultBinary:
                    return typeof(SetTriggeringRequest);
                case NodeIds.SetTriggeringResponse_Encoding_DefaultBinary:
                    return typeof(SetTriggeringResponse);
                // SupportedProfile and SoftwareCertificate resolve to their own classes, separate
                // from SignedSoftwareCertificate near the top.
                case NodeIds.SupportedProfile_Encoding_DefaultBinary:
                    return typeof(SupportedProfile);
                case NodeIds.SoftwareCertificate_Encoding_DefaultBinary:
                    return typeof(SoftwareCertificate);
                case NodeIds.StatusChangeNotification_Encoding_DefaultBinary:
                    return typeof(StatusChangeNotification);
                case NodeIds.SubscriptionDiagnosticsDataType_Encoding_DefaultBinary:
                    return typeof(SubscriptionDiagnosticsDataType);
                // The TestStack and TestStackEx pairs are test messages, mapped like every other
                // request and response.
                case NodeIds.TestStackExRequest_Encoding_DefaultBinary:
                    return typeof(TestStackExRequest);
                case NodeIds.TestStackExResponse_Encoding_DefaultBinary:
                    return typeof(TestStackExResponse);
                case NodeIds.TestStackRequest_Encoding_DefaultBinary:
                    return typeof(TestStackRequest);
                case NodeIds.TestStackResponse_Encoding_DefaultBinary:
                    return typeof(TestStackResponse);
                // TransferResult is the per-subscription outcome carried by
                // TransferSubscriptionsResponse. Both have their own cases.
                case NodeIds.TransferResult_Encoding_DefaultBinary:
                    return typeof(TransferResult);
                case NodeIds.TransferSubscriptionsRequest_Encoding_DefaultBinary:
                    return typeof(TransferSubscriptionsRequest);
                case NodeIds.TransferSubscriptionsResponse_Encoding_DefaultBinary:
                    return typeof(TransferSubscriptionsResponse);
                case NodeIds.TranslateBrowsePathsToNodeIdsRequest_Encoding_DefaultBinary:
                    return typeof(TranslateBrowsePathsToNodeIdsRequest);
                case NodeIds.TranslateBrowsePathsToNodeIdsResponse_Encoding_DefaultBinary:
                    return typeof(TranslateBrowsePathsToNodeIdsResponse);
                case NodeIds.UnregisterNodesRequest_Encoding_DefaultBinary:
                    return typeof(UnregisterNodesRequest);
                case NodeIds.UnregisterNodesResponse_Encoding_DefaultBinary:
                    return typeof(UnregisterNodesResponse);
                case NodeIds.UpdateDataDetails_Encoding_DefaultBinary:
                    return typeof(UpdateDataDetails);
                case NodeIds.UpdateEventDetails_Encoding_DefaultBinary:
                    return typeof(UpdateEventDetails);
                // UserIdentityToken and each of its variants map to distinct classes: Anonymous
                // and UserName here, Issued and X509 at the end of this group. The
                // UserIdentityToken id returns typeof(UserIdentityToken), not one of the variants.
                case NodeIds.UserIdentityToken_Encoding_DefaultBinary:
                    return typeof(UserIdentityToken);
                case NodeIds.AnonymousIdentityToken_Encoding_DefaultBinary:
                    return typeof(AnonymousIdentityToken);
                case NodeIds.UserNameIdentityToken_Encoding_DefaultBinary:
                    return typeof(UserNameIdentityToken);
                // The variable, variable-type and view ids complete the attribute and node pairs.
                // Each id gives its own type.
                case NodeIds.VariableAttributes_Encoding_DefaultBinary:
                    return typeof(VariableAttributes);
                case NodeIds.VariableNode_Encoding_DefaultBinary:
                    return typeof(VariableNode);
                case NodeIds.VariableTypeAttributes_Encoding_DefaultBinary:
                    return typeof(VariableTypeAttributes);
                case NodeIds.VariableTypeNode_Encoding_DefaultBinary:
                    return typeof(VariableTypeNode);
                case NodeIds.ViewAttributes_Encoding_DefaultBinary:
                    return typeof(ViewAttributes);
                case NodeIds.ViewNode_Encoding_DefaultBinary:
                    return typeof(ViewNode);
                // WriteValue is the per-item structure inside WriteRequest. Both are resolved
                // separately from WriteResponse.
                case NodeIds.WriteValue_Encoding_DefaultBinary:
                    return typeof(WriteValue);
                case NodeIds.WriteRequest_Encoding_DefaultBinary:
                    return typeof(WriteRequest);
                case NodeIds.WriteResponse_Encoding_DefaultBinary:
                    return typeof(WriteResponse);
                // The Issued and X509 identity tokens end the structure group. Below this point
                // the cases are data type ids without an encoding suffix.
                case NodeIds.IssuedIdentityToken_Encoding_DefaultBinary:
                    return typeof(IssuedIdentityToken);
                case NodeIds.X509IdentityToken_Encoding_DefaultBinary:
                    return typeof(X509IdentityToken);


                // Built-in data type ids map to CLR types here, so a declared data type can be
                // turned into the Type of a field or array element. Boolean becomes bool, and the
                // signed and unsigned 8-bit ids become sbyte and byte.
                case NodeIds.Boolean: return typeof(bool);
                case NodeIds.SByte: return typeof(sbyte);
                case NodeIds.Byte: return typeof(byte);

                // Integer ids keep their width and sign. Int16 becomes short, UInt16 becomes
                // System.UInt16 (the same type as ushort), and Int32 becomes int.
                case NodeIds.Int16: return typeof(short);
                case NodeIds.UInt16: return typeof(UInt16);
                case NodeIds.Int32: return typeof(int);

                // UInt32 becomes uint and Int64 becomes long, so a value declared as Int64 needs a
                // 64-bit signed target.
                case NodeIds.UInt32: return typeof(uint);
                case NodeIds.Int64: return typeof(long);

                // UInt64 becomes ulong, the only unsigned 64-bit type. Its values above
                // long.MaxValue do not fit the Int64 mapping.
                case NodeIds.UInt64: return typeof(ulong);

                // Float maps to the 32-bit float and Double to the 64-bit double. The two ids are
                // not interchangeable.
                case NodeIds.Float: return typeof(float);
                case NodeIds.Double: return typeof(double);
                // String maps to string, a reference type, so unlike the numeric cases above the
                // returned type admits null values.
                case NodeIds.String: return typeof(string);
                // DateTime and Guid resolve to the System structs, which are in scope through the
                // using System at the top.
                case NodeIds.DateTime: return typeof(DateTime);
                case NodeIds.Guid: return typeof(Guid);

                // From ByteString onward, the ids map to types that are not CLR primitives. They
                // are resolved through the usings at the top of the file, and the switch only
                // names them.
                case NodeIds.ByteString: return typeof(ByteString);
                case NodeIds.XmlElement: return typeof(XmlElement);
                // NodeId and ExpandedNodeId are separate ids with separate types, so the expanded
                // form is never returned for the plain id.
                case NodeIds.NodeId: return typeof(NodeId);
                case NodeIds.ExpandedNodeId: return typeof(ExpandedNodeId);
                case NodeIds.QualifiedName: return typeof(QualifiedName);
                case NodeIds.LocalizedText: return typeof(LocalizedText);
                // ExtensionObject, DataValue and Variant are wrapper types, and this method does
                // not resolve what they contain. The type inside an ExtensionObject is identified
                // by an encoding id, and the structure cases above answer for that id.
                case NodeIds.ExtensionObject: return typeof(ExtensionObject);
                case NodeIds.DataValue: return typeof(DataValue);
                case NodeIds.Variant: return typeof(Variant);
                // DiagnosticInfo is the last built-in id handled. Built-in ids not listed here
                // reach the default.
                case NodeIds.DiagnosticInfo: return typeof(DiagnosticInfo);


                // Any member without a case, and any integer cast to NodeIds that names no member,
                // falls here.
                default:
                    // Null is returned instead of an exception, so the caller decides what a
                    // missing mapping means. Code that uses the result, for example to create an
                    // instance, must check for null first.
                    return null;

            }
        }
    }
}

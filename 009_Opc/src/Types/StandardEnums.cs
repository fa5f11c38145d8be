/*
 * Numeric identifiers and protocol values are declared here as C# enums, so other code can name
 * them instead of writing bare numbers. NodeIds is the type that IOpcObject.BinaryEncodingId
 * returns, so each encodable object reports one of its entries. StatusCodes, the id enums for data
 * types, reference types, variable types, object types and objects, and the small value enums
 * (node classes, browse directions, access levels and the like) stand on their own. Each enum is
 * only a set of named constants: a cast can produce an unnamed value, for example (NodeIds)19 is
 * legal and prints as "19". The underlying type of each enum fixes the width of the value it
 * holds.
 */
namespace Opc.Types
{
    /// <summary>
    /// Standard numeric node identifiers (namespace 0) that the stack dispatches on.
    /// </summary>
    public enum NodeIds : uint
    {
        /// <summary>
        /// Zero is the default of the enum, so a NodeIds field that was never assigned reads as
        /// Unspecified, not as a real node.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// From 1 to 25, every entry has the same name and number as the matching BuiltInType
        /// entry, with one exception: 19 (BuiltInType.StatusCode) has no entry here.
        /// </summary>
        Boolean = 1,
        SByte = 2,
        Byte = 3,
        Int16 = 4,
        UInt16 = 5,
        Int32 = 6,
        UInt32 = 7,
        Int64 = 8,
        UInt64 = 9,
        Float = 10,
        Double = 11,
        String = 12,
        DateTime = 13,
        Guid = 14,
        ByteString = 15,
        XmlElement = 16,
        NodeId = 17,
        ExpandedNodeId = 18,
        /// <summary>
        /// The value jumps from 18 to 20 because NodeIds skips 19; a cast of 19 gives a value with
        /// no name.
        /// </summary>
        QualifiedName = 20,
        LocalizedText = 21,
        /// <summary>
        /// This is the same number as DataTypeIds.Structure (22) and BuiltInType.ExtensionObject
        /// (22), so converting between these enums with a cast keeps it at 22.
        /// </summary>
        ExtensionObject = 22,
        DataValue = 23,
        Variant = 24,
        DiagnosticInfo = 25,
        /// <summary>
        /// RootFolder (84) and ObjectsFolder (85) are plain node ids, not encodings, so returning
        /// them from BinaryEncodingId would give an id that names no encoding.
        /// </summary>
        RootFolder = 84,
        /// <summary>
        /// This has the same value as ObjectIds.ObjectsFolder; the two enums name one identifier,
        /// so changing one without the other makes them disagree.
        /// </summary>
        ObjectsFolder = 85,
        DataTypeDefinition = 97,
        /// <summary>
        /// Entries ending in _Encoding_DefaultBinary are the values that implementations of
        /// IOpcObject.BinaryEncodingId return, one per encodable type.
        /// </summary>
        DataTypeDefinition_Encoding_DefaultBinary = 121,
        RolePermissionType_Encoding_DefaultBinary = 128,
        Node_Encoding_DefaultBinary = 260,
        ObjectNode_Encoding_DefaultBinary = 263,
        ObjectTypeNode_Encoding_DefaultBinary = 266,
        VariableNode_Encoding_DefaultBinary = 269,
        VariableTypeNode_Encoding_DefaultBinary = 272,
        ReferenceTypeNode_Encoding_DefaultBinary = 275,
        MethodNode_Encoding_DefaultBinary = 278,
        ViewNode_Encoding_DefaultBinary = 281,
        DataTypeNode_Encoding_DefaultBinary = 284,
        ReferenceNode_Encoding_DefaultBinary = 287,
        /// <summary>
        /// This is the only XML encoding entry here. With DataTypeIds.Argument as 296, the Argument
        /// type has three numbers in play: data type 296, XML encoding 297 and binary encoding 298.
        /// </summary>
        Argument_Encoding_DefaultXml = 297,
        Argument_Encoding_DefaultBinary = 298,
        StatusResult_Encoding_DefaultBinary = 301,
        UserTokenPolicy_Encoding_DefaultBinary = 306,
        ApplicationDescription_Encoding_DefaultBinary = 310,
        EndpointDescription_Encoding_DefaultBinary = 314,
        UserIdentityToken_Encoding_DefaultBinary = 318,
        AnonymousIdentityToken_Encoding_DefaultBinary = 321,
        UserNameIdentityToken_Encoding_DefaultBinary = 324,
        X509IdentityToken_Encoding_DefaultBinary = 327,
        EndpointConfiguration_Encoding_DefaultBinary = 333,
        SupportedProfile_Encoding_DefaultBinary = 337,
        BuildInfo_Encoding_DefaultBinary = 340,
        SoftwareCertificate_Encoding_DefaultBinary = 343,
        SignedSoftwareCertificate_Encoding_DefaultBinary = 346,
        NodeAttributes_Encoding_DefaultBinary = 351,
        ObjectAttributes_Encoding_DefaultBinary = 354,
        VariableAttributes_Encoding_DefaultBinary = 357,
        MethodAttributes_Encoding_DefaultBinary = 360,
        ObjectTypeAttributes_Encoding_DefaultBinary = 363,
        VariableTypeAttributes_Encoding_DefaultBinary = 366,
        ReferenceTypeAttributes_Encoding_DefaultBinary = 369,
        DataTypeAttributes_Encoding_DefaultBinary = 372,
        ViewAttributes_Encoding_DefaultBinary = 375,
        AddNodesItem_Encoding_DefaultBinary = 378,
        AddReferencesItem_Encoding_DefaultBinary = 381,
        DeleteNodesItem_Encoding_DefaultBinary = 384,
        DeleteReferencesItem_Encoding_DefaultBinary = 387,
        RequestHeader_Encoding_DefaultBinary = 391,
        ResponseHeader_Encoding_DefaultBinary = 394,
        ServiceFault_Encoding_DefaultBinary = 397,
        ScalarTestType_Encoding_DefaultBinary = 401,
        ArrayTestType_Encoding_DefaultBinary = 404,
        CompositeTestType_Encoding_DefaultBinary = 407,
        TestStackRequest_Encoding_DefaultBinary = 412,
        TestStackResponse_Encoding_DefaultBinary = 415,
        TestStackExRequest_Encoding_DefaultBinary = 418,
        TestStackExResponse_Encoding_DefaultBinary = 421,
        FindServersRequest_Encoding_DefaultBinary = 422,
        FindServersResponse_Encoding_DefaultBinary = 425,
        GetEndpointsRequest_Encoding_DefaultBinary = 428,
        GetEndpointsResponse_Encoding_DefaultBinary = 431,
        /// <summary>
        /// This entry names the RegisteredServer node itself (432), not an encoding; the binary
        /// encoding a RegisteredServer object returns from BinaryEncodingId is 434, the next entry.
        /// </summary>
        RegisteredServer = 432,
        RegisteredServer_Encoding_DefaultBinary = 434,
        RegisterServerRequest_Encoding_DefaultBinary = 437,
        RegisterServerResponse_Encoding_DefaultBinary = 440,
        ChannelSecurityToken_Encoding_DefaultBinary = 443,
        OpenSecureChannelRequest_Encoding_DefaultBinary = 446,
        OpenSecureChannelResponse_Encoding_DefaultBinary = 449,
        CloseSecureChannelRequest_Encoding_DefaultBinary = 452,
        CloseSecureChannelResponse_Encoding_DefaultBinary = 455,
        SignatureData_Encoding_DefaultBinary = 458,
        CreateSessionRequest_Encoding_DefaultBinary = 461,
        CreateSessionResponse_Encoding_DefaultBinary = 464,
        ActivateSessionRequest_Encoding_DefaultBinary = 467,
        ActivateSessionResponse_Encoding_DefaultBinary = 470,
        CloseSessionRequest_Encoding_DefaultBinary = 473,
        CloseSessionResponse_Encoding_DefaultBinary = 476,
        CancelRequest_Encoding_DefaultBinary = 479,
        CancelResponse_Encoding_DefaultBinary = 482,
        AddNodesResult_Encoding_DefaultBinary = 485,
        AddNodesRequest_Encoding_DefaultBinary = 488,
        AddNodesResponse_Encoding_DefaultBinary = 491,
        AddReferencesRequest_Encoding_DefaultBinary = 494,
        AddReferencesResponse_Encoding_DefaultBinary = 497,
        DeleteNodesRequest_Encoding_DefaultBinary = 500,
        DeleteNodesResponse_Encoding_DefaultBinary = 503,
        DeleteReferencesRequest_Encoding_DefaultBinary = 506,
        DeleteReferencesResponse_Encoding_DefaultBinary = 509,
        ViewDescription_Encoding_DefaultBinary = 513,
        BrowseDescription_Encoding_DefaultBinary = 516,
        ReferenceDescription_Encoding_DefaultBinary = 520,
        BrowseResult_Encoding_DefaultBinary = 524,
        BrowseRequest_Encoding_DefaultBinary = 527,
        BrowseResponse_Encoding_DefaultBinary = 530,
        BrowseNextRequest_Encoding_DefaultBinary = 533,
        BrowseNextResponse_Encoding_DefaultBinary = 536,
        RelativePathElement_Encoding_DefaultBinary = 539,
        RelativePath_Encoding_DefaultBinary = 542,
        BrowsePath_Encoding_DefaultBinary = 545,
        BrowsePathTarget_Encoding_DefaultBinary = 548,
        BrowsePathResult_Encoding_DefaultBinary = 551,
        TranslateBrowsePathsToNodeIdsRequest_Encoding_DefaultBinary = 554,
        TranslateBrowsePathsToNodeIdsResponse_Encoding_DefaultBinary = 557,
        RegisterNodesRequest_Encoding_DefaultBinary = 560,
        RegisterNodesResponse_Encoding_DefaultBinary = 563,
        UnregisterNodesRequest_Encoding_DefaultBinary = 566,
        UnregisterNodesResponse_Encoding_DefaultBinary = 569,
        QueryDataDescription_Encoding_DefaultBinary = 572,
        NodeTypeDescription_Encoding_DefaultBinary = 575,
        QueryDataSet_Encoding_DefaultBinary = 579,
        NodeReference_Encoding_DefaultBinary = 582,
        ContentFilterElement_Encoding_DefaultBinary = 585,
        ContentFilter_Encoding_DefaultBinary = 588,
        ElementOperand_Encoding_DefaultBinary = 594,
        LiteralOperand_Encoding_DefaultBinary = 597,
        AttributeOperand_Encoding_DefaultBinary = 600,
        SimpleAttributeOperand_Encoding_DefaultBinary = 603,
        ContentFilterElementResult_Encoding_DefaultBinary = 606,
        ContentFilterResult_Encoding_DefaultBinary = 609,
        ParsingResult_Encoding_DefaultBinary = 612,
        QueryFirstRequest_Encoding_DefaultBinary = 615,
        QueryFirstResponse_Encoding_DefaultBinary = 618,
        QueryNextRequest_Encoding_DefaultBinary = 621,
        QueryNextResponse_Encoding_DefaultBinary = 624,
        ReadValueId_Encoding_DefaultBinary = 628,
        ReadRequest_Encoding_DefaultBinary = 631,
        ReadResponse_Encoding_DefaultBinary = 634,
        HistoryReadValueId_Encoding_DefaultBinary = 637,
        HistoryReadResult_Encoding_DefaultBinary = 640,
        ReadEventDetails_Encoding_DefaultBinary = 646,
        ReadRawModifiedDetails_Encoding_DefaultBinary = 649,
        ReadProcessedDetails_Encoding_DefaultBinary = 652,
        ReadAtTimeDetails_Encoding_DefaultBinary = 655,
        HistoryData_Encoding_DefaultBinary = 658,
        HistoryEvent_Encoding_DefaultBinary = 661,
        HistoryReadRequest_Encoding_DefaultBinary = 664,
        HistoryReadResponse_Encoding_DefaultBinary = 667,
        WriteValue_Encoding_DefaultBinary = 670,
        WriteRequest_Encoding_DefaultBinary = 673,
        WriteResponse_Encoding_DefaultBinary = 676,
        HistoryUpdateDetails_Encoding_DefaultBinary = 679,
        UpdateDataDetails_Encoding_DefaultBinary = 682,
        UpdateEventDetails_Encoding_DefaultBinary = 685,
        DeleteRawModifiedDetails_Encoding_DefaultBinary = 688,
        DeleteAtTimeDetails_Encoding_DefaultBinary = 691,
        DeleteEventDetails_Encoding_DefaultBinary = 694,
        HistoryUpdateResult_Encoding_DefaultBinary = 697,
        HistoryUpdateRequest_Encoding_DefaultBinary = 700,
        HistoryUpdateResponse_Encoding_DefaultBinary = 703,
        CallMethodRequest_Encoding_DefaultBinary = 706,
        CallMethodResult_Encoding_DefaultBinary = 709,
        CallRequest_Encoding_DefaultBinary = 712,
        CallResponse_Encoding_DefaultBinary = 715,
        DataChangeFilter_Encoding_DefaultBinary = 724,
        EventFilter_Encoding_DefaultBinary = 727,
        AggregateFilter_Encoding_DefaultBinary = 730,
        EventFilterResult_Encoding_DefaultBinary = 736,
        AggregateFilterResult_Encoding_DefaultBinary = 739,
        MonitoringParameters_Encoding_DefaultBinary = 742,
        MonitoredItemCreateRequest_Encoding_DefaultBinary = 745,
        MonitoredItemCreateResult_Encoding_DefaultBinary = 748,
        CreateMonitoredItemsRequest_Encoding_DefaultBinary = 751,
        CreateMonitoredItemsResponse_Encoding_DefaultBinary = 754,
        MonitoredItemModifyRequest_Encoding_DefaultBinary = 757,
        MonitoredItemModifyResult_Encoding_DefaultBinary = 760,
        ModifyMonitoredItemsRequest_Encoding_DefaultBinary = 763,
        ModifyMonitoredItemsResponse_Encoding_DefaultBinary = 766,
        SetMonitoringModeRequest_Encoding_DefaultBinary = 769,
        SetMonitoringModeResponse_Encoding_DefaultBinary = 772,
        SetTriggeringRequest_Encoding_DefaultBinary = 775,
        SetTriggeringResponse_Encoding_DefaultBinary = 778,
        DeleteMonitoredItemsRequest_Encoding_DefaultBinary = 781,
        DeleteMonitoredItemsResponse_Encoding_DefaultBinary = 784,
        CreateSubscriptionRequest_Encoding_DefaultBinary = 787,
        CreateSubscriptionResponse_Encoding_DefaultBinary = 790,
        ModifySubscriptionRequest_Encoding_DefaultBinary = 793,
        ModifySubscriptionResponse_Encoding_DefaultBinary = 796,
        SetPublishingModeRequest_Encoding_DefaultBinary = 799,
        SetPublishingModeResponse_Encoding_DefaultBinary = 802,
        NotificationMessage_Encoding_DefaultBinary = 805,
        MonitoredItemNotification_Encoding_DefaultBinary = 808,
        DataChangeNotification_Encoding_DefaultBinary = 811,
        StatusChangeNotification_Encoding_DefaultBinary = 820,
        SubscriptionAcknowledgement_Encoding_DefaultBinary = 823,
        PublishRequest_Encoding_DefaultBinary = 826,
        PublishResponse_Encoding_DefaultBinary = 829,
        RepublishRequest_Encoding_DefaultBinary = 832,
        RepublishResponse_Encoding_DefaultBinary = 835,
        TransferResult_Encoding_DefaultBinary = 838,
        TransferSubscriptionsRequest_Encoding_DefaultBinary = 841,
        TransferSubscriptionsResponse_Encoding_DefaultBinary = 844,
        DeleteSubscriptionsRequest_Encoding_DefaultBinary = 847,
        DeleteSubscriptionsResponse_Encoding_DefaultBinary = 850,
        RedundantServerDataType_Encoding_DefaultBinary = 855,
        SamplingIntervalDiagnosticsDataType_Encoding_DefaultBinary = 858,
        ServerDiagnosticsSummaryDataType_Encoding_DefaultBinary = 861,
        ServerStatusDataType_Encoding_DefaultBinary = 864,
        SessionDiagnosticsDataType_Encoding_DefaultBinary = 867,
        SessionSecurityDiagnosticsDataType_Encoding_DefaultBinary = 870,
        ServiceCounterDataType_Encoding_DefaultBinary = 873,
        SubscriptionDiagnosticsDataType_Encoding_DefaultBinary = 876,
        ModelChangeStructureDataType_Encoding_DefaultBinary = 879,
        Range_Encoding_DefaultBinary = 886,
        EUInformation_Encoding_DefaultBinary = 889,
        Annotation_Encoding_DefaultBinary = 893,
        ProgramDiagnosticDataType_Encoding_DefaultBinary = 896,
        SemanticChangeStructureDataType_Encoding_DefaultBinary = 899,
        EventNotification_Encoding_DefaultBinary = 916,
        EventFieldList_Encoding_DefaultBinary = 919,
        IssuedIdentityToken_Encoding_DefaultBinary = 940,
        /// <summary>
        /// This has the same value as ObjectIds.Server (2253), so the two must stay equal if either
        /// changes.
        /// </summary>
        Server = 2253,
        Server_ServerArray = 2254,
        Server_NamespaceArray = 2255,
        Server_ServerStatus_StartTime = 2257,
        Server_ServerStatus_CurrentTime = 2258,
        Server_ServerStatus_State = 2259,
        Server_ServerStatus_BuildInfo_ProductName = 2261,
        Server_ServerStatus_BuildInfo_ProductUri = 2262,
        Server_ServerStatus_BuildInfo_ManufacturerName = 2263,
        Server_ServerStatus_BuildInfo_SoftwareVersion = 2264,
        Server_ServerStatus_BuildInfo_BuildNumber = 2265,
        Server_ServerStatus_BuildInfo_BuildDate = 2266,
        Server_ServerDiagnostics_EnabledFlag = 2294,
        ProgramStateMachine_Ready = 2400,
        ProgramStateMachine_Running = 2402,
        ProgramStateMachine_Suspended = 2404,
        ProgramStateMachine_Halted = 2406,
        /// <summary>
        /// The entries are listed in ascending order of value. C# does not require this order, but
        /// keeping it makes a clash between two entries easy to spot.
        /// </summary>
        EnumValueInfo_Encoding_DefaultBinary = 8251,
        TimeZoneDataType_Encoding_DefaultBinary = 8917,
    }

    /// <summary>
    /// Standard status codes.
    /// </summary>
    public enum StatusCodes : uint
    {
        /// <summary>
        /// Zero is the default, so a StatusCodes field that was never assigned reads as Good.
        /// </summary>
        Good = 0x00000000,
        /// <summary>
        /// Each Bad entry has the top bit 0x80000000 set and its low 16 bits zero. A test such as
        /// (uint)code &gt;= 0x80000000 therefore holds for every entry except Good; for example,
        /// 0x80010000 passes and 0 does not.
        /// </summary>
        BadUnexpectedError = 0x80010000,
        BadInternalError = 0x80020000,
        BadCommunicationError = 0x80050000,
        BadEncodingError = 0x80060000,
        BadDecodingError = 0x80070000,
        BadTimeout = 0x800A0000,
        BadUserAccessDenied = 0x801F0000,
        BadIdentityTokenInvalid = 0x80200000,
        BadSessionIdInvalid = 0x80250000,
        BadSubscriptionIdInvalid = 0x80280000,
        BadNoCommunication = 0x80310000,
        BadNodeIdInvalid = 0x80330000,
        BadNodeIdUnknown = 0x80340000,
        BadAttributeIdInvalid = 0x80350000,
        BadNotReadable = 0x803A0000,
        BadOutOfRange = 0x803C0000,
        BadNotSupported = 0x803D0000,
        BadNotImplemented = 0x80400000,
        BadMonitoredItemIdInvalid = 0x80420000,
        BadContinuationPointInvalid = 0x804A0000,
        BadNodeIdExists = 0x805E0000,
        BadNodeClassInvalid = 0x805F0000,
        BadNodeAttributesInvalid = 0x80620000,
        BadNoMatch = 0x806F0000,
        BadArgumentsMissing = 0x80760000,
        BadMessageNotAvailable = 0x807B0000,
        BadNotConnected = 0x808A0000,
        BadDeviceFailure = 0x808B0000,
        BadOutOfService = 0x808D0000,
        BadDataLost = 0x809D0000,
        BadDataUnavailable = 0x809E0000,
        BadInvalidArgument = 0x80AB0000,
        BadConnectionRejected = 0x80AC0000,
        BadConnectionClosed = 0x80AE0000,
    }

    /// <summary>
    /// Standard DataTypeIds (namespace 0).
    /// </summary>
    public enum DataTypeIds : uint
    {
        /// <summary>
        /// This enum has no member 0, so an unassigned DataTypeIds field holds a value with no
        /// name. Entries 1 to 13 have the same numbers as the BuiltInType entries of the same name.
        /// </summary>
        Boolean = 1,
        SByte = 2,
        Byte = 3,
        Int16 = 4,
        UInt16 = 5,
        Int32 = 6,
        UInt32 = 7,
        Int64 = 8,
        UInt64 = 9,
        Float = 10,
        Double = 11,
        String = 12,
        DateTime = 13,
        ByteString = 15,
        NodeId = 17,
        QualifiedName = 20,
        LocalizedText = 21,
        /// <summary>
        /// Structure shares 22 with BuiltInType.ExtensionObject. In the OPC UA encoding, values of
        /// a Structure data type are carried in ExtensionObject form.
        /// </summary>
        Structure = 22,
        DataValue = 23,
        /// <summary>
        /// The encodings of Argument follow as NodeIds 297 (XML) and 298 (binary).
        /// </summary>
        Argument = 296,
        EnumValueType = 7594,
    }

    /// <summary>
    /// Standard ReferenceTypeIds (namespace 0).
    /// </summary>
    public enum ReferenceTypeIds : uint
    {
        /// <summary>
        /// References (31) is the root of the standard reference type hierarchy. The hierarchical
        /// and non-hierarchical branches, 33 and 32, sit below it.
        /// </summary>
        References = 31,
        NonHierarchicalReferences = 32,
        HierarchicalReferences = 33,
        /// <summary>
        /// In the standard hierarchy HasChild sits under HierarchicalReferences. Aggregates comes
        /// under HasChild, and HasProperty and HasComponent come under Aggregates. A search for
        /// subtypes of one entry therefore covers the entries below it.
        /// </summary>
        HasChild = 34,
        Organizes = 35,
        HasTypeDefinition = 40,
        Aggregates = 44,
        HasSubtype = 45,
        HasProperty = 46,
        HasComponent = 47,
        HasModelParent = 50,
    }

    /// <summary>
    /// Standard VariableTypeIds (namespace 0).
    /// </summary>
    public enum VariableTypeIds : uint
    {
        /// <summary>
        /// In the standard type hierarchy, BaseDataVariableType (63) and PropertyType (68) are
        /// subtypes of BaseVariableType (62).
        /// </summary>
        BaseVariableType = 62,
        BaseDataVariableType = 63,
        PropertyType = 68,
        FiniteStateVariableType = 2760,
        MultiStateValueDiscreteType = 11238,
    }

    /// <summary>
    /// Standard ObjectTypeIds (namespace 0).
    /// </summary>
    public enum ObjectTypeIds : uint
    {
        /// <summary>
        /// In the standard type hierarchy, FolderType (61) is a subtype of BaseObjectType (58).
        /// </summary>
        BaseObjectType = 58,
        FolderType = 61,
        SystemEventType = 2130,
        GeneralModelChangeEventType = 2133,
    }

    /// <summary>
    /// Standard ObjectIds (namespace 0).
    /// </summary>
    public enum ObjectIds : uint
    {
        /// <summary>
        /// This repeats NodeIds.ObjectsFolder (85) under a separate enum type, so no cast is needed
        /// where an ObjectIds is expected.
        /// </summary>
        ObjectsFolder = 85,
        /// <summary>
        /// This repeats NodeIds.Server (2253); the two values must stay equal.
        /// </summary>
        Server = 2253,
        VendorServerInfo = 2295,
    }

    /// <summary>
    /// Standard BuiltInType values.
    /// </summary>
    public enum BuiltInType : byte
    {
        /// <summary>
        /// BuiltInType is a byte, which matches the single byte the binary encoding uses to tag a
        /// type. Null = 0 is also the default value.
        /// </summary>
        Null = 0,
        Boolean = 1,
        SByte = 2,
        Byte = 3,
        Int16 = 4,
        UInt16 = 5,
        Int32 = 6,
        UInt32 = 7,
        Int64 = 8,
        UInt64 = 9,
        Float = 10,
        Double = 11,
        String = 12,
        DateTime = 13,
        Guid = 14,
        ByteString = 15,
        XmlElement = 16,
        NodeId = 17,
        ExpandedNodeId = 18,
        /// <summary>
        /// This entry has no counterpart in NodeIds, which skips 19.
        /// </summary>
        StatusCode = 19,
        QualifiedName = 20,
        LocalizedText = 21,
        ExtensionObject = 22,
        DataValue = 23,
        Variant = 24,
        DiagnosticInfo = 25,
        /// <summary>
        /// After 25 the values jump to 29; casts of 26 to 28 give values with no name.
        /// </summary>
        Enumeration = 29,
    }

    /// <summary>
    /// Standard AttributeIds values.
    /// </summary>
    public enum AttributeIds : uint
    {
        /// <summary>
        /// The values run without gaps from 1 to 27, and there is no 0. An unassigned AttributeIds
        /// field therefore holds 0, which names no attribute.
        /// </summary>
        NodeId = 1,
        NodeClass = 2,
        BrowseName = 3,
        DisplayName = 4,
        Description = 5,
        WriteMask = 6,
        UserWriteMask = 7,
        IsAbstract = 8,
        Symmetric = 9,
        InverseName = 10,
        ContainsNoLoops = 11,
        EventNotifier = 12,
        Value = 13,
        DataType = 14,
        ValueRank = 15,
        ArrayDimensions = 16,
        AccessLevel = 17,
        UserAccessLevel = 18,
        MinimumSamplingInterval = 19,
        Historizing = 20,
        Executable = 21,
        UserExecutable = 22,
        DataTypeDefinition = 23,
        RolePermissions = 24,
        UserRolePermissions = 25,
        AccessRestrictions = 26,
        AccessLevelEx = 27,
    }

    /// <summary>
    /// Standard NodeClass values.
    /// </summary>
    public enum NodeClass : int
    {
        /// <summary>
        /// Zero marks no class. Each other entry is a single distinct bit, so several classes can
        /// be ORed into one mask without collision: Object | Variable gives 3, and 3 &amp; 2 picks
        /// Variable back out.
        /// </summary>
        Unspecified = 0,
        Object = 1,
        Variable = 2,
        Method = 4,
        ObjectType = 8,
        VariableType = 16,
        ReferenceType = 32,
        DataType = 64,
        View = 128,
    }

    /// <summary>
    /// Standard BrowseDirection values.
    /// </summary>
    public enum BrowseDirection : int
    {
        /// <summary>
        /// Forward is 0, so an unassigned BrowseDirection means a forward browse.
        /// </summary>
        Forward = 0,
        Inverse = 1,
        Both = 2,
    }

    /// <summary>
    /// Standard DataChangeTrigger values.
    /// </summary>
    public enum DataChangeTrigger : int
    {
        /// <summary>
        /// Status is 0 and therefore the default trigger.
        /// </summary>
        Status = 0,
        StatusValue = 1,
        StatusValueTimestamp = 2,
    }

    /// <summary>
    /// Standard UserTokenType values.
    /// </summary>
    public enum UserTokenType : int
    {
        /// <summary>
        /// Anonymous is 0, so an unassigned UserTokenType reads as Anonymous.
        /// </summary>
        Anonymous = 0,
        UserName = 1,
    }

    /// <summary>
    /// Standard ServerState values.
    /// </summary>
    public enum ServerState : int
    {
        /// <summary>
        /// Running is 0 and therefore the default ServerState.
        /// </summary>
        Running = 0,
    }

    /// <summary>
    /// Standard ApplicationType values.
    /// </summary>
    public enum ApplicationType : int
    {
        /// <summary>
        /// Server is 0 and therefore the default ApplicationType.
        /// </summary>
        Server = 0,
    }

    /// <summary>
    /// Standard EventNotifiers values.
    /// </summary>
    public enum EventNotifiers : byte
    {
        /// <summary>
        /// EventNotifiers is a byte. None = 0 is the default, meaning no bit is set.
        /// </summary>
        None = 0,
    }

    /// <summary>
    /// Standard AttributeWriteMask values (the WriteMask attribute, UInt32 bits).
    /// </summary>
    public enum AttributeWriteMask : uint
    {
    }

    /// <summary>
    /// Standard AccessLevels values.
    /// </summary>
    public enum AccessLevels : byte
    {
        /// <summary>
        /// The access levels are bit flags in a byte. Bit 0 (value 1) is the read bit.
        /// </summary>
        CurrentRead = 1,
        /// <summary>
        /// The value 3 is bit 0 plus bit 1, that is read plus write. 3 &amp; CurrentRead is 1, so a
        /// node with this level still tests as readable.
        /// </summary>
        CurrentReadOrWrite = 3,
    }

    /// <summary>
    /// Standard ModelChangeStructureVerbMask values.
    /// </summary>
    public enum ModelChangeStructureVerbMask : byte
    {
        /// <summary>
        /// The verb values are single bits, so a change that both adds and deletes references gives
        /// 4 | 8 = 12.
        /// </summary>
        ReferenceAdded = 4,
        ReferenceDeleted = 8,
    }

    /// <summary>
    /// Standard NodeIdEncodingBits values.
    /// </summary>
    public enum NodeIdEncodingBits : byte
    {
        /// <summary>
        /// In the OPC UA binary NodeId encoding, these values sit in the low bits of the first byte
        /// and pick the layout that follows. TwoByte (0) carries namespace 0 and a numeric id up to
        /// 255 in one more byte.
        /// </summary>
        TwoByte = 0,
        /// <summary>
        /// FourByte (1) carries a namespace index up to 255 and a numeric id up to 65535. For
        /// example, namespace 2 with id 1000 fits this form, but id 70000 needs Numeric.
        /// </summary>
        FourByte = 1,
        /// <summary>
        /// Numeric (2) takes a 16-bit namespace index and a 32-bit id, so it covers any numeric id
        /// the smaller forms cannot.
        /// </summary>
        Numeric = 2,
        /// <summary>
        /// String, Guid and ByteString (3 to 5) carry non-numeric identifiers; each has a 16-bit
        /// namespace index before its body.
        /// </summary>
        String = 3,
        Guid = 4,
        ByteString = 5,
    }

    /// <summary>
    /// Standard MessageSecurityMode values.
    /// </summary>
    public enum MessageSecurityMode : int
    {
        /// <summary>
        /// Invalid is 0, so an unassigned MessageSecurityMode reads as Invalid, not as None (1).
        /// </summary>
        Invalid = 0,
        None = 1,
    }

    /// <summary>
    /// Standard TimestampsToReturn values.
    /// </summary>
    public enum TimestampsToReturn : int
    {
    }

    /// <summary>
    /// Standard MonitoringMode values.
    /// </summary>
    public enum MonitoringMode : int
    {
        /// <summary>
        /// No entry here is 0, so an unassigned MonitoringMode field holds a value with no name,
        /// not Reporting.
        /// </summary>
        Reporting = 2,
    }

    /// <summary>
    /// Standard SecurityTokenRequestType values.
    /// </summary>
    public enum SecurityTokenRequestType : int
    {
    }

    /// <summary>
    /// Standard NodeAttributesMask values.
    /// </summary>
    public enum NodeAttributesMask : uint
    {
    }

    /// <summary>
    /// Standard HistoryUpdateMode values.
    /// </summary>
    public enum HistoryUpdateMode : int
    {
    }

    /// <summary>
    /// Standard EnumeratedTestType values.
    /// </summary>
    public enum EnumeratedTestType : int
    {
    }

    /// <summary>
    /// Standard RedundancySupport values.
    /// </summary>
    public enum RedundancySupport : int
    {
    }

    /// <summary>
    /// Standard PermissionType values.
    /// </summary>
    public enum PermissionType : uint
    {
    }

    /// <summary>
    /// Standard NamingRule values.
    /// </summary>
    public enum NamingRule : int
    {
    }

    /// <summary>
    /// Standard FilterOperator values.
    /// </summary>
    public enum FilterOperator : int
    {
    }

    /// <summary>
    /// Standard ExceptionDeviationFormat values.
    /// </summary>
    public enum ExceptionDeviationFormat : int
    {
    }

    /// <summary>
    /// Standard DialogConditionChoice values.
    /// </summary>
    public enum DialogConditionChoice : int
    {
    }

    /// <summary>
    /// Standard ComplianceLevel values.
    /// </summary>
    public enum ComplianceLevel : int
    {
    }
}

namespace Opc.Types
{
    /// <summary>
    /// A description of a method node.
    /// </summary>
    public class MethodAttributes : IOpcObject, INodeAttributes
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.MethodAttributes_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the SpecifiedAttributes.
        /// </summary>
        public virtual NodeAttributesMask SpecifiedAttributes { get; set; }

        /// <summary>
        /// Gets or sets the DisplayName.
        /// </summary>
        public virtual LocalizedText DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public virtual LocalizedText Description { get; set; }

        /// <summary>
        /// Gets or sets the WriteMask.
        /// </summary>
        public virtual uint WriteMask { get; set; }

        /// <summary>
        /// Gets or sets the UserWriteMask.
        /// </summary>
        public virtual uint UserWriteMask { get; set; }

        /// <summary>
        /// Gets or sets the Executable.
        /// </summary>
        public virtual bool Executable { get; set; }

        /// <summary>
        /// Gets or sets the UserExecutable.
        /// </summary>
        public virtual bool UserExecutable { get; set; }
        #endregion
    }

    /// <summary>
    /// A description of a method node.
    /// </summary>
    public class MethodNode : IOpcObject, INode
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.MethodNode_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the NodeId.
        /// </summary>
        public virtual NodeId NodeId { get; set; }

        /// <summary>
        /// Gets or sets the NodeClass.
        /// </summary>
        public virtual NodeClass NodeClass { get; set; }

        /// <summary>
        /// Gets or sets the BrowseName.
        /// </summary>
        public virtual QualifiedName BrowseName { get; set; }

        /// <summary>
        /// Gets or sets the DisplayName.
        /// </summary>
        public virtual LocalizedText DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public virtual LocalizedText Description { get; set; }

        /// <summary>
        /// Gets or sets the WriteMask.
        /// </summary>
        public virtual uint WriteMask { get; set; }

        /// <summary>
        /// Gets or sets the UserWriteMask.
        /// </summary>
        public virtual uint UserWriteMask { get; set; }

        /// <summary>
        /// Gets or sets the RolePermissions.
        /// </summary>
        public virtual System.Collections.Generic.IList<RolePermissionType> RolePermissions { get; set; }

        /// <summary>
        /// Gets or sets the UserRolePermissions.
        /// </summary>
        public virtual System.Collections.Generic.IList<RolePermissionType> UserRolePermissions { get; set; }

        /// <summary>
        /// Gets or sets the AccessRestrictions.
        /// </summary>
        public virtual ushort AccessRestrictions { get; set; }

        /// <summary>
        /// Gets or sets the References.
        /// </summary>
        public virtual System.Collections.Generic.IList<ReferenceNode> References { get; set; }

        /// <summary>
        /// Gets or sets the Executable.
        /// </summary>
        public virtual bool Executable { get; set; }

        /// <summary>
        /// Gets or sets the UserExecutable.
        /// </summary>
        public virtual bool UserExecutable { get; set; }
        #endregion
    }

    /// <summary>
    /// Describes a single change to the address space.
    /// </summary>
    public class ModelChangeStructureDataType : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.ModelChangeStructureDataType_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the Affected.
        /// </summary>
        public virtual NodeId Affected { get; set; }

        /// <summary>
        /// Gets or sets the AffectedType.
        /// </summary>
        public virtual NodeId AffectedType { get; set; }

        /// <summary>
        /// Gets or sets the Verb.
        /// </summary>
        public virtual byte Verb { get; set; }
        #endregion
    }

    /// <summary>
    /// Describes a modification to a monitored item.
    /// </summary>
    public class MonitoredItemModifyRequest : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.MonitoredItemModifyRequest_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the MonitoredItemId.
        /// </summary>
        public virtual uint MonitoredItemId { get; set; }

        /// <summary>
        /// Gets or sets the MonitoringParameters.
        /// </summary>
        public virtual MonitoringParameters RequestedParameters { get; set; }
        #endregion
    }

    /// <summary>
    /// A request to modify monitored items
    /// </summary>
    public class ModifyMonitoredItemsRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.ModifyMonitoredItemsRequest_Encoding_DefaultBinary;
        #endregion

        #region IOpcRequest Members       
        /// <summary>
        /// Gets or sets the requestId.
        /// </summary>
        public uint RequestId { get; set; }

        /// <summary>
        /// Gets or sets the RequestHeader.
        /// </summary>
        public virtual RequestHeader RequestHeader { get; set; }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the SubscriptionId.
        /// </summary>
        public virtual uint SubscriptionId { get; set; }

        /// <summary>
        /// Gets or sets the TimestampsToReturn.
        /// </summary>
        public virtual TimestampsToReturn TimestampsToReturn { get; set; }

        /// <summary>
        /// Gets or sets the ItemsToModify.
        /// </summary>
        public virtual MonitoredItemModifyRequest[] ItemsToModify { get; set; }
        #endregion
    }

    /// <summary>
    /// The result for a monitored item modify operation.
    /// </summary>
    public class MonitoredItemModifyResult : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.MonitoredItemModifyResult_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the StatusCode.
        /// </summary>
        public virtual StatusCodes StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the RevisedSamplingInterval.
        /// </summary>
        public virtual double RevisedSamplingInterval { get; set; }

        /// <summary>
        /// Gets or sets the RevisedQueueSize.
        /// </summary>
        public virtual uint RevisedQueueSize { get; set; }

        /// <summary>
        /// Gets or sets the FilterResult.
        /// </summary>
        public virtual ExtensionObject FilterResult { get; set; }
        #endregion
    }

    /// <summary>
    /// A response for the monitored item modification.
    /// </summary>
    public class ModifyMonitoredItemsResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.ModifyMonitoredItemsResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the results of the item modification.
        /// </summary>
        public virtual MonitoredItemModifyResult[] Results { get; set; }

        /// <summary>
        /// Gets or sets the diagnostic information for the modification of the monitored items.
        /// </summary>
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
    }
}

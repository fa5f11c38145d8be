using System;
using System.Collections.Generic;

namespace Opc.Types
{
    /// <summary>
    /// A description of a data type node.
    /// </summary>
    public class DataTypeAttributes : IOpcObject, INodeAttributes
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DataTypeAttributes_Encoding_DefaultBinary;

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
        /// Gets or sets the IsAbstract.
        /// </summary>
        public virtual bool IsAbstract { get; set; }
        #endregion
    }

    /// <summary>
    /// An references to a node.
    /// </summary>
    public class ReferenceNode : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.ReferenceNode_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ReferenceId.
        /// </summary>
        public virtual NodeId ReferenceTypeId { get; set; }

        /// <summary>
        /// Gets or sets to IsInverse.
        /// </summary>
        public virtual bool IsInverse { get; set; }

        /// <summary>
        /// Gets or sets to TargetId.
        /// </summary>
        public virtual ExpandedNodeId TargetId { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes an instance of the class.
        /// </summary>
        public ReferenceNode()
        {
        }

        /// <summary>
        /// Initializes an instance of the class.
        /// </summary>
        /// <param name="type">The reference type.</param>
        /// <param name="targetId">The target identifier.</param>
        /// <param name="isForward">Whether the reference is forward.</param>
        public ReferenceNode(ReferenceTypeIds type, NodeId targetId, bool isForward = true)
        {
            // The reference type arrives as a ReferenceTypeIds value, but the wire field is a
            // NodeId, so it is wrapped here. Any caller that already holds a NodeId for the type
            // must use the parameterless constructor and set ReferenceTypeId directly instead.
            ReferenceTypeId = new NodeId(type);
            // TargetId is an ExpandedNodeId while the constructor takes a plain NodeId, so only
            // targets given by a NodeId can be built through this overload. A target that needs
            // the extra parts an ExpandedNodeId can carry must be assigned after construction.
            TargetId = new ExpandedNodeId(targetId);
            // The parameter states direction as forward, but the stored field states it as
            // inverse, so the flag is negated. For example, isForward = true stores IsInverse =
            // false, and isForward = false stores IsInverse = true. Dropping the negation would
            // silently reverse every reference built through this constructor.
            // DeleteReferencesItem stores the same direction the other way round, as IsForward, so
            // copying between the two types needs the same negation.
            IsInverse = !isForward;
        }
        #endregion
    }

    /// <summary>
    /// A description of a data type node.
    /// </summary>
    public class DataTypeNode : IOpcObject, INode
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DataTypeNode_Encoding_DefaultBinary;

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
        public virtual IList<RolePermissionType> RolePermissions { get; set; }

        /// <summary>
        /// Gets or sets the UserRolePermissions.
        /// </summary>
        public virtual IList<RolePermissionType> UserRolePermissions { get; set; }

        /// <summary>
        /// Gets or sets the AccessRestrictions.
        /// </summary>
        public virtual ushort AccessRestrictions { get; set; }

        /// <summary>
        /// Gets or sets the References.
        /// </summary>
        public virtual IList<ReferenceNode> References { get; set; }

        /// <summary>
        /// Gets or sets the IsAbstract.
        /// </summary>
        public virtual bool IsAbstract { get; set; }

        /// <summary>
        /// Gets or sets the DataTypeDefinition.
        /// </summary>
        public virtual ExtensionObject DataTypeDefinition { get; set; }
        #endregion
    }

    /// <summary>
    /// A delete time details.
    /// </summary>
    public class DeleteAtTimeDetails : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteAtTimeDetails_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the NodeId.
        /// </summary>
        public virtual NodeId NodeId { get; set; }

        /// <summary>
        /// Gets or sets the ReqTimes.
        /// </summary>
        public virtual DateTime[] ReqTimes { get; set; }
        #endregion
    }

    /// <summary>
    /// A delete event details.
    /// </summary>
    public class DeleteEventDetails : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteEventDetails_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the NodeId.
        /// </summary>
        public virtual NodeId NodeId { get; set; }

        /// <summary>
        /// Gets or sets the EventIds.
        /// </summary>
        public virtual ByteString[] EventIds { get; set; }
        #endregion
    }

    /// <summary>
    /// A request to delete monitored items.
    /// </summary>
    public class DeleteMonitoredItemsRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteMonitoredItemsRequest_Encoding_DefaultBinary;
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
        /// Gets or sets the MonitoredItemIds.
        /// </summary>
        public virtual uint[] MonitoredItemIds { get; set; }
        #endregion
    }

    /// <summary>
    /// A response to delete monitored items.
    /// </summary>
    public class DeleteMonitoredItemsResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteMonitoredItemsResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the Results.
        /// </summary>
        public virtual StatusCodes[] Results { get; set; }

        /// <summary>
        /// Gets or sets the DiagnosticInfos.
        /// </summary>
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
    }

    /// <summary>
    /// Identifies the node to delete.
    /// </summary>
    public class DeleteNodesItem : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteNodesItem_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the NodeId.
        /// </summary>
        public virtual NodeId NodeId { get; set; }

        /// <summary>
        /// Gets or sets the DeleteTargetReferences.
        /// </summary>
        public virtual bool DeleteTargetReferences { get; set; }
        #endregion
    }

    /// <summary>
    /// A request to delete nodes.
    /// </summary>
    public class DeleteNodesRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteNodesRequest_Encoding_DefaultBinary;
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
        /// Gets or sets the NodesToDelete.
        /// </summary>
        public virtual DeleteNodesItem[] NodesToDelete { get; set; }
        #endregion
    }

    /// <summary>
    /// A response to delete nodes.
    /// </summary>
    public class DeleteNodesResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteNodesResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the Results.
        /// </summary>
        public virtual StatusCodes[] Results { get; set; }

        /// <summary>
        /// Gets or sets the DiagnosticInfos.
        /// </summary>
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
    }

    /// <summary>
    /// A delete raw modified details.
    /// </summary>
    public class DeleteRawModifiedDetails : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteRawModifiedDetails_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the NodeId.
        /// </summary>
        public virtual NodeId NodeId { get; set; }

        /// <summary>
        /// Gets or sets the IsDeleteModified.
        /// </summary>
        public virtual bool IsDeleteModified { get; set; }

        /// <summary>
        /// Gets or sets the StartTime.
        /// </summary>
        public virtual DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the EndTime.
        /// </summary>
        public virtual DateTime EndTime { get; set; }
        #endregion
    }

    /// <summary>
    /// A reference to delete.
    /// </summary>
    public class DeleteReferencesItem : IOpcObject
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteReferencesItem_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the source NodeId.
        /// </summary>
        public virtual NodeId SourceNodeId { get; set; }

        /// <summary>
        /// Gets or sets the ReferenceId.
        /// </summary>
        public virtual NodeId ReferenceTypeId { get; set; }

        /// <summary>
        /// Gets or sets the IsForward.
        /// </summary>
        public virtual bool IsForward { get; set; }

        /// <summary>
        /// Gets or sets the target NodeId.
        /// </summary>
        public virtual ExpandedNodeId TargetNodeId { get; set; }

        /// <summary>
        /// Gets or sets the DeleteBidrectional.
        /// </summary>
        public virtual bool DeleteBidirectional { get; set; }
        #endregion
    }

    /// <summary>
    /// A request to delete references.
    /// </summary>
    public class DeleteReferencesRequest : IOpcObject, IOpcRequest
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteReferencesRequest_Encoding_DefaultBinary;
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
        /// Gets or sets the ReferencesToDeleted.
        /// </summary>
        public virtual DeleteReferencesItem[] ReferencesToDelete { get; set; }
        #endregion
    }

    /// <summary>
    /// A response to delete references.
    /// </summary>
    public class DeleteReferencesResponse : IOpcObject, IOpcResponse
    {
        #region Public Properties
        /// <summary>
        /// Gets the identifier for the object's binary encoding.
        /// </summary>
        public NodeIds BinaryEncodingId => NodeIds.DeleteReferencesResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets or sets the ResponseHeader.
        /// </summary>
        public virtual ResponseHeader ResponseHeader { get; set; }

        /// <summary>
        /// Gets or sets the Results.
        /// </summary>
        public virtual StatusCodes[] Results { get; set; }

        /// <summary>
        /// Gets or sets the DiagnosticInfos.
        /// </summary>
        public virtual DiagnosticInfo[] DiagnosticInfos { get; set; }
        #endregion
    }
}

using System.Collections.Generic;

namespace Opc.Types
{
    /// <summary>
    /// An object that has a standard binary encoding.
    /// </summary>
    public interface IOpcObject
    {
        /// <summary>
        /// The identifier of the object's DefaultBinary encoding.
        /// </summary>
        NodeIds BinaryEncodingId { get; }
    }

    /// <summary>
    /// A service request.
    /// </summary>
    public interface IOpcRequest : IOpcObject
    {
        RequestHeader RequestHeader { get; set; }
        uint RequestId { get; set; }
    }

    /// <summary>
    /// A service response.
    /// </summary>
    public interface IOpcResponse : IOpcObject
    {
        ResponseHeader ResponseHeader { get; set; }
    }

    /// <summary>
    /// The attributes that all node classes share.
    /// </summary>
    public interface INode : IOpcObject
    {
        NodeId NodeId { get; set; }
        NodeClass NodeClass { get; set; }
        QualifiedName BrowseName { get; set; }
        LocalizedText DisplayName { get; set; }
        LocalizedText Description { get; set; }
        uint WriteMask { get; set; }
        uint UserWriteMask { get; set; }
        IList<RolePermissionType> RolePermissions { get; set; }
        IList<RolePermissionType> UserRolePermissions { get; set; }
        ushort AccessRestrictions { get; set; }
        IList<ReferenceNode> References { get; set; }
    }

    /// <summary>
    /// The attributes that all AddNodes attribute sets share.
    /// </summary>
    public interface INodeAttributes : IOpcObject
    {
        LocalizedText DisplayName { get; set; }
        LocalizedText Description { get; set; }
        uint WriteMask { get; set; }
        uint UserWriteMask { get; set; }
    }

    /// <summary>
    /// A node that has a Value attribute.
    /// </summary>
    public interface IValueNode : INode
    {
        Variant Value { get; set; }
    }
}

namespace Opc
{
    /// <summary>
    /// Marks a class whose members are shown as OPC attributes.
    /// </summary>
    public interface IOpcAttribute
    {
    }
}
